/*
 * Plain notification record: a Type tag plus payload fields (message, date, XP, item, boost,
 * enchantment, placeable), which GameNotificationManager queues and passes to its listener.
 */
using System;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class GameNotification
{
	public enum Type
	{
		Mail,
		Gold,
		UnderAttack,
		MissionComplete,
		Building,
		Item,
		Debug,
		NewMission,
		Buff,
		Attacked,
		Shield,
		Crystal,
		MyDefenceLevelUp,
		HeroXP,
		Boost,
		Enchantment,
		Placeable,
		ArcliteShard,
	}
		
	public GameNotification.Type type;
	public string message;
	public MongoDate date;
	public int xp;
	public ItemDef item;
	public BoostDef boost;
	public EnchantmentDef enchantment;
	/// <summary>
	/// Holds a PlaceableInfo.Type enum value, not a definition object like the item, boost and
	/// enchantment fields.
	/// </summary>
	public PlaceableInfo.Type placeable;
}
