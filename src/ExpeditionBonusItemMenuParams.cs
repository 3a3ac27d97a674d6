/*
 * Parameters for an expedition bonus item window, including a sell callback.
 */
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

public class ExpeditionBonusItemMenuParams : Window2Params
{
	public ItemDef itemDef;
	public UnitIndDef troop;
	public Action onSell;
}
