/*
 * Static data for one troop kind and its levels, read from short JSON keys. Levels are numbered
 * from 0 by list position. The unlock checks test those levels against the current user's data in
 * order. Static helpers map types to icon paths and to fixed item ids and back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class UnitInfo : IJSONEntity
	{
		/// <summary>
		/// Member order differs from PlaceableInfo.Type, so a numeric cast between the two enums
		/// does not preserve the meaning.
		/// </summary>
		public enum Type
		{
			Archer,
			Soldier,
			Mage,
			
			Hero,
			
			Healer,
			Champion,
			CorruptedAgent
		}

		public Type			type			= Type.Archer;
		public string		name;
		public string		description;
		public int			order			= 0;
		public bool			isAutoAdd;
		private int			campMax			= 0;

		public List<UnitLevel>	levels		= new List<UnitLevel>();
		public int			maxLevel		{ get { return levels.Count-1; } }
		public int			limitPerAttack	= 0;

		public static string GetIconSprite(Type type)
		{
			return "units/icon_"+type.ToString().ToLower();
		}

		/// <summary>
		/// Parses a type name, then maps it as GetItemIdByType does.
		/// </summary>
		public static int GetItem(string targetType)
		{
			return GetItemIdByType(EnumUtils.ParseEnum<Type>(targetType));
		}

		/// <summary>
		/// Hero and CorruptedAgent have no item id and return -1.
		/// </summary>
		public static int GetItemIdByType(Type type)
		{
			switch (type)
			{
			case Type.Soldier:
				return 130;

			case Type.Archer:
				return 131;

			case Type.Mage:
				return 132;

			case Type.Healer:
				return 133;

			case Type.Champion:
				return 134;
			}

			return -1;
		}

		/// <summary>
		/// Any id outside 130 to 134 falls back to Soldier.
		/// </summary>
		public static Type GetUnitByItemId(int id)
		{
			switch (id)
			{
			case 130:
				return Type.Soldier;

			case 131:
				return Type.Archer;

			case 132:
				return Type.Mage;

			case 133:
				return Type.Healer;

			case 134:
				return Type.Champion;
			}

			return Type.Soldier;
		}

		/// <summary>
		/// Reads levels[0], so it needs at least one level to be loaded.
		/// </summary>
		public bool IsUnlocked()
		{
			return Requirement.HasRequirements(ClientManager.client.userData, levels[0].requirements);
		}

		/// <summary>
		/// Returns the last level index before the first level whose requirements fail. Unlike
		/// PlaceableInfo, if level 0 fails the result is -1, meaning no level is available.
		/// </summary>
		public int GetCurrentLevel()
		{
			for (int i = 0; i < levels.Count; i++)
			{
				UnitLevel level = levels[i];
				
				if (Requirement.HasRequirements(ClientManager.client.userData, level.requirements) == false)
				{
					return (i > 0) ? i - 1 : -1 ;
				}
			}
				
			return levels.Count - 1;
		}

	
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			type = json.GetEnum("t", Type.Archer);

			levels.Clear();
			json.Get("l", ref levels);
			int levelId = 0;
			
			foreach (UnitLevel level in levels)
			{
				level.id = levelId;
				levelId++;
			}

			json.Get("n", ref name);
			json.Get("d", ref description);
			json.Get("o", ref order);
			json.Get("iAA", ref isAutoAdd);
			json.Get("cM", ref campMax);
			json.Get("lPA", ref limitPerAttack);
		}

		/// <summary>
		/// A camp maximum below 1 is reported as 9999.
		/// </summary>
		public int GetCampMax()
		{
			if (campMax < 1)
			{
				return 9999;
			}

			return campMax;	
		}
	}
}
