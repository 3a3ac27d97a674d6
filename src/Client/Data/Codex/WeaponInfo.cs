/*
 * The base data for weapons. It adds a weapon type and a list of bonuses to the shared item
 * fields.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
  public class WeaponInfo : ItemInfo
  {
    public WeaponInfo.Type weaponType;

    public List<Bonus> bonuses = new List<Bonus>();

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      // A missing or unknown "weaponType" gives Sword.
      weaponType = json.GetEnum<WeaponInfo.Type>("weaponType", WeaponInfo.Type.Sword);
      bonuses.Clear();
      json.Get<Bonus>("b", ref bonuses);
    }

    public enum Type
    {

      Sword,

      Staff,

      Bow,

      Sceptre,

      Hammer,
      /// <summary>
      /// Melee is an alias with the same value as Sword.
      /// </summary>
      Melee = Sword
    }
  }
}
