/*
 * Shows a sword's base damage together with the extra damage its enchantments add, and loads the
 * attack damage stat icon.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class ItemDefSwordPanel : MonoBehaviour {

	public MeshRenderer infoIcon;
	public tk2dTextMesh infoLabel;

	public void Init (ItemDef item) {
		float baseDamage	= (item.GetInfo() as SwordInfo).damage;
		float damage		= baseDamage;
		float extraDamage 	= 0;
		// Extra damage is summed over every enchantment's current level bonuses, and bonus types
		// other than the two damage types are ignored.
		item.enchantments.ForEach( ench => {
			EnchantmentLevel levelInfo = ench.GetLevelInfo();
			levelInfo.bonuses.ForEach( bonus => {
				switch (bonus.type) {
					case Bonus.Type.DamageFixed:
						extraDamage += bonus.amount;
						break;
					case Bonus.Type.DamagePer:
						// Percentage bonuses apply to the base damage only, e.g. base 20 with a
						// 10% bonus adds 2.
						extraDamage += baseDamage * (bonus.amount / 100);
						break;
				}
			});
		});

		// Extra damage of 0.1 or less is left out. Otherwise it is formatted with "#.#", e.g. base
		// 20 with extra 2 shows "20(+2) Damage".
		infoLabel.text	= damage + (extraDamage > 0.1f ? "(+" + extraDamage.ToString("#.#") + ")" : string.Empty) + " Damage";
		infoLabel.Commit();
		infoIcon.material.mainTexture	= Resources.Load("stats/icon_attackdamage") as Texture2D;
	}
}
