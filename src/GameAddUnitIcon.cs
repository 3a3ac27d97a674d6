/*
 * Shows a unit's icon, loaded from Resources by unit type, with a count badge.
 */
using UnityEngine;
using Client.Data.Codex;
using Client.Data;

public class GameAddUnitIcon : MonoBehaviour {

	public InputElement inputElement;
	public MeshRenderer itemIcon;
	public GameObject amountBG;
	public tk2dTextMesh numberLabel;

	public UnitDef unitDef {
		get;
		private set;
	}

	public void Init(UnitDef unitDef, int amount) {
		this.unitDef = unitDef;
		itemIcon.material.mainTexture = Resources.Load(UnitInfo.GetIconSprite(unitDef.type)) as Texture2D;
		// A count of 2 or more shows the number on its background, while 1 or less hides both the
		// label and the background.
		if (amount > 1) {
			numberLabel.text = amount.ToString();
			numberLabel.Commit();
			amountBG.gameObject.SetActive(true);
		} else {
			numberLabel.gameObject.SetActive(false);
			amountBG.gameObject.SetActive(false);
		}
	}
}
