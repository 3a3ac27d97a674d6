/*
 * A stat bonus made of a type, up to three amounts and an optional GenericStat target, loaded from
 * JSON with Armour and None passed as fallbacks, plus helpers for an icon path, a short label and
 * a copy.
 */
using System;

namespace Client.Data.Codex
{
	public class Bonus : IJSONEntity
	{
		public enum Type
		{
			Armour,
			MagicArmour,
			CorruptedMagicArmour,
			FireArmour,
			HealthPer,
			HealthFixed,
			DamagePer,
			DamageFixed,
			RangePer,
			RangeFixed,
			MoveSpeed,
			AttackSpeed,
			AttackCrit,
			FireStrike,
			HealingTotem,
			MineSpeedPer,
			Taunt,
			StunBomb,
			Discombobulator,
			EffectResist,
			Cloak,
			StunChance,
			PoisonChance,
			Poison,
			Cleanse,
			Shield,
			Slow,
			BoltExtend,
			DragonStrike,
			/// <summary>
			/// ArmourFixed is an alias that shares the value of Armour, so the two compare equal.
			/// </summary>
			ArmourFixed = Armour
		}
		
		public Type type;
		public float amount;
		public float amount2;
		public float amount3;
		public GenericStat.Type stat;
		
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			type = json.GetEnum<Type>("t", Type.Armour);
			json.Get("a", ref amount);
			json.Get("a2", ref amount2);
			json.Get("a3", ref amount3);
			stat = json.GetEnum<GenericStat.Type>("s", GenericStat.Type.None);
		}
		
		public static string GetIconSprite(Bonus.Type type)
		{
			// The lowercased enum name forms the path; for example, FireStrike gives
			// "bonuses/icon_firestrike".
			return "bonuses/icon_"+type.ToString().ToLower();
		}
		
		public string GetText()
		{
			// Only seven types have labels, and amount is appended as it is, so HealthPer with 15
			// gives "+15% Health" while any other type gives "-".
			switch (type)
			{
				case Type.HealthFixed:
					return "+"+ amount + " Health";
				case Type.HealthPer:
					return "+"+ amount + "% Health";
				case Type.AttackCrit:
					return "+"+ amount + "% Crit";
				case Type.MoveSpeed:
					return "+"+ amount + "% Speed";
				case Type.Armour:
					return "+"+ amount + " Armour";
				case Type.DamageFixed:
					return "+"+ amount + " Damage";
				case Type.DamagePer:
					return "+"+ amount + "% Damage";
			}
			
			return "-";
		}
		
		public Bonus Clone()
		{
			return new Bonus() { type = type, amount = amount, amount2= amount2, amount3 = amount3, stat = stat };
		}
	}
}
