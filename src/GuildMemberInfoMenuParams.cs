/*
 * Window parameters carrying one AllianceMember for the receiving window.
 */
using UnityEngine;


using Client;
using Client.Data;
using Client.Data.Codex;

public class GuildMemberInfoMenuParams : Window2Params
{
	public AllianceMember allianceMember;
}
