/*
 * One purchasable shield row. It shows the shield's duration in hours and a crystal cost scaled by
 * the training camp's display level; the panel reads villageShieldInfo and buyButton to buy it.
 */
using UnityEngine;

using Client.Data;
using Client;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageTrainingCampShieldItem : MonoBehaviour {
	
	public InputElement buyButton;
	public tk2dTextMesh timeLabel;
	public tk2dTextMesh costLabel;
	public VillageShieldInfo villageShieldInfo;
	
	public void Init(VillageShieldInfo villageShieldInfo) {
		this.villageShieldInfo = villageShieldInfo;
		Refresh();
	}
	
	public void Refresh() {
		timeLabel.text = villageShieldInfo.time + " HOURS";
		timeLabel.Commit();
		
		// Cost is the base crystal cost times the camp's display level: 10 crystals at level 3
		// show "30". It is recomputed on each Refresh.
		costLabel.text = (villageShieldInfo.crystalCost * ClientManager.client.userData.village.GetTrainingCamp().displayLevel).ToString();
		costLabel.Commit();
	}
}
