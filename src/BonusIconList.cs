/*
 * Builds a vertical list of BonusIcon rows from a list of bonuses. Init stores the current and
 * next-level lists and Draw rebuilds the rows. Refresh(true) then makes each row compare against
 * the next-level bonus of the same type, while Refresh(false) shows current values only.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

public class BonusIconList : MonoBehaviour {

	public Transform iconStartLocation;

	public GameObject iconPrefab;

	List<Bonus> bonusList = new List<Bonus>();
	List<Bonus> nextLevelBonusList = new List<Bonus>();
	List<BonusIcon> bonusIconList = new List<BonusIcon>();

	bool isShowNextLevel = false;

	public void Init(List<Bonus> bonusList, List<Bonus> nextLevelBonusList) {
		this.bonusList = bonusList;
		this.nextLevelBonusList = nextLevelBonusList;

		Draw();
	}

	public void Refresh(bool isShowNextLevelBonuses) {
		foreach(var o in bonusIconList) {
			var b = o;
			// The next-level bonus is matched by type. If none matches, Find gives null and the
			// row shows only its current amount.
			b.Refresh(b.bonus, isShowNextLevelBonuses ? nextLevelBonusList.Find(obj => obj.type == b.bonus.type) : null);
		}
	}

	void Draw() {
		// Earlier rows are destroyed first, so Init can be called again without piling up icons.
		foreach(BonusIcon bonusIcon in bonusIconList) {
			Destroy(bonusIcon.gameObject);
		}
		bonusIconList.Clear();

		Vector3 spawnPoint = iconStartLocation.localPosition;
		foreach(Bonus bonus in bonusList) {
			GameObject bgObject = Instantiate(iconPrefab) as GameObject;
			bgObject.transform.parent = transform;
			bgObject.transform.localPosition = spawnPoint;
			bgObject.transform.localScale = Vector3.one;
			// Rows stack downward from iconStartLocation, 8 units apart, so the third row sits 16
			// below the first.
			spawnPoint.y -= 8;

			BonusIcon icon = bgObject.GetComponent<BonusIcon>();
			icon.Init(bonus);

			foreach(Transform t in bgObject.GetComponentsInChildren<Transform>(true)) {
				// Children copy this list's layer, including inactive ones, so the rows render
				// with it.
				t.gameObject.layer = gameObject.layer;
			}

			bonusIconList.Add(icon);
		}
	}
}
