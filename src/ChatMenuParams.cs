/*
 * Open parameters for a chat window, carrying a single room type string.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class ChatMenuParams : Window2Params 
{
	public string roomType;
}
