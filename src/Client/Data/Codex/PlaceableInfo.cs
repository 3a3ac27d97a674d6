/*
 * Describes one placeable kind (turret, wall, troop, trap, decoration and so on) together with its
 * list of levels, filled from short JSON keys. PopulateFromJSON numbers each level by its list
 * position. GetMaxAvailableLevel then checks those levels in order against the current user's
 * data. The static helpers turn a Type or Category into icon paths and display text without
 * needing an instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class PlaceableInfo : IJSONEntity
	{
		public Type			type;
		public string		name;
		public Category		category			= Category.Towers;
		public string		description;
		public List<PlaceableLevel>	levels		= new List<PlaceableLevel>();
		public int			order				= 0;
		public bool			isAutoAdd			= true;
		/// <summary>
		/// Index of the last level, so an empty levels list gives -1.
		/// </summary>
		public int			maxLevel			{ get { return levels.Count - 1; } }
		public bool			isDestructible		= false;
		public bool			isUserRemovable		= true;
		public bool			isUserMovable		= true;
		public bool			isUserUpgradable	= true;
		public bool			isUserSelectable	= true;
		public int			credits;
		public int			positionFlags;
		public bool			showInPreview		= false;

		public enum Category
		{
			Towers,
			Walls,
			Units,
			Traps,
			Decorations,
			Misc
		}

		public enum Type
		{
			None	= 0,

			// Turret
			ForestTower		= 1,

			// Wall
			LogWall			= 2,
			RockWall		= 3,

			// Troops
			Soldier			= 4,
			Archer			= 5,

			// Trap
			AmbushBush		= 6,

			// Turret
			Mage			= 7,

			// Trap
			RootTrap		= 8,
			BoulderTrunk	= 9,

			// Troops
			Healer			= 10,
			Champion		= 11,

			// Trap
			LeafBomb		= 12,

			// Wall
			BluestoneWall	= 13,
			ArcliteWall		= 14,

			// Triggered trap
			FloorSpikes		= 15,

			// Turret
			ArrowTurret		= 16,

			// Troops
			CorruptedAgent	= 17,

			// Mine
			CrystalOutcrop	= 18,

			// Decoration
			Kingsreed		= 19,

			// Mine
			Starbloom		= 20,

			// Decoration
			LootCrate1		= 21,
			LootCrate2		= 22,
			LootCrate3		= 23,
			LootCrate4		= 24,
			LootCrate5		= 25,

			// Turret
			BriathornBoss	= 26,
			BoltTurret		= 27,

			// More Troops
			GateDevice		= 28,

			// Wall
			ThornWall		= 29,

			// Mine
			ArcliteShard	= 30,

			// Pet
			Dragon			= 31,
			RareDragon		= 32,
		}
	
		/// <summary>
		/// The background name is the enum member's exact name, for example RockWall gives
		/// "RockWall".
		/// </summary>
		public static string GetIconBackground(Type type)
		{
			return type.ToString();
		}

		/// <summary>
		/// Troop types map to a lower-case path under units/, for example Archer gives
		/// "units/icon_archer". Every other type keeps its exact name under defences/, for example
		/// RockWall gives "defences/RockWall".
		/// </summary>
		public static string GetIconSprite(Type type)
		{
			switch (type)
			{
				case Type.Soldier:
				case Type.Archer:
				case Type.Mage:
				case Type.Healer:
				case Type.Champion:
				case Type.CorruptedAgent:
					return "units/icon_"+type.ToString().ToLower();
			}
		
			return "defences/"+type.ToString();
		}
	
		/// <summary>
		/// Display labels differ from some member names: Towers shows as "Turrets" and Units as
		/// "Troops". Misc, and any value not listed, yields an empty string.
		/// </summary>
		public static string GetCategoryText(Category category)
		{
			switch (category)
			{
				case Category.Towers:
					return "Turrets";

				case Category.Traps:
					return "Traps";

				case Category.Units:
					return "Troops";

				case Category.Walls:
					return "Walls";

				case Category.Decorations:
					return "Decorations";

				case Category.Misc:
					break;
			}
		
			return string.Empty;
		}

		/// <summary>
		/// Walks the levels in order and stops at the first one whose non-empty requirements are
		/// not all met, returning the index just before it. A level with an empty requirements list
		/// always counts as reachable. For example, if levels 0 and 1 pass and level 2 fails, the
		/// result is 1. If level 0 fails, the result is also 0, and an empty list returns -1.
		/// </summary>
		public int GetMaxAvailableLevel()
		{
			for (int i = 0; i < levels.Count; i++)
			{
				PlaceableLevel level = levels[i];
				
				// Requirement.HasRequirements is only called when the list has entries.
				if (level.requirements.Count > 0 && !Requirement.HasRequirements(ClientManager.client.userData, level.requirements))
				{
					return (i > 0) ? i - 1 : 0 ;
				}
			}

			return levels.Count - 1;
		}

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			type = json.GetEnum("t", Type.None);

			// Levels are cleared before reading, so a repeat populate does not keep levels from an
			// earlier call.
			levels.Clear();
			
			json.Get("n", ref name);
			category = json.GetEnum("ca", Category.Towers);
			json.Get("d", ref description);
			json.Get("l", ref levels);

			// Ids start at 0 and match each level's list index, which is the same indexing that
			// maxLevel and GetMaxAvailableLevel return.
			int levelId = 0;
			
			foreach (PlaceableLevel level in levels)
			{
				level.id = levelId;
				levelId++;
			}
			
			json.Get("o", ref order);
			json.Get("iD", ref isDestructible);
			json.Get("cr", ref credits);
			json.Get("iAA", ref isAutoAdd);
			json.Get("iUR", ref isUserRemovable);
			json.Get("iUM", ref isUserMovable);
			json.Get("iUU", ref isUserUpgradable);
			json.Get("iUS", ref isUserSelectable);
			json.Get("pF", ref positionFlags);
			json.Get("sIP", ref showInPreview);
		}
	}
}
