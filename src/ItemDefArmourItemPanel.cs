/*
 * Fills a stats panel with an armour item's bonuses, one line per bonus, and loads the armour stat
 * icon.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class ItemDefArmourItemPanel : MonoBehaviour {
	public MeshRenderer infoIcon;
	public tk2dTextMesh infoLabel;

	public void Init (ItemDef item) {
		ArmourItemInfo armourInfo 	= item.GetInfo() as ArmourItemInfo;
		
		float extraArmour	= item.GetExtraArmour();
		string output	= string.Empty;
		armourInfo.bonuses.ForEach( bonus => {
			if (output.Length > 0) {
				output += "\n";
			}
			// Each line is the bonus amount, then "(+extra)" when extra armour is above 0.1, then
			// the bonus name, e.g. 5 with extra 2 gives "5(+2) " followed by the name. The same
			// extra value is added to every line.
			output += bonus.amount + (extraArmour > 0.1f ? "(+" + extraArmour.ToString() + ")" : string.Empty) + " " + CodexLexicon.instance.GetBonus(bonus.type).name;
		});

		infoLabel.text	= output;
		infoLabel.Commit();
		infoIcon.material.mainTexture	= Resources.Load("stats/icon_armour") as Texture2D;
	}
}
