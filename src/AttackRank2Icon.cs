/*
 * Draws a rank icon from a value passed to CodexGeneral.GetXPRankLevel. Init stores type, amount
 * and scale, then Refresh swaps in the sprite "icon_rank_" plus the level id. For FULL and HALF it
 * also lays out up to three outer and three inner pips.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class AttackRank2Icon : MonoBehaviour {
	public enum Type {
		FULL,
		SHORT,
		HALF,
		/// <summary>
		/// BIG is an alias with the same value as FULL, so it takes the FULL branch in Refresh.
		/// </summary>
		BIG = FULL
	}

	public GeekSprite mainIcon;

	public GameObject pipsInfo;

	public List<GameObject> pips;
	public List<GameObject> innerPips;

	public Transform pip2Pos1, pip2Pos2;

	Type type;
	int amount;
	float scale;

	/// <summary>
	/// The defaults are SHORT, which shows no pips, and scale 48.
	/// </summary>
	public void Init(int amount) {
		Init(Type.SHORT, amount);
	}

	public void Init(Type type, int amount) {
		Init(type, amount, 48);
	}

	public void Init(Type type, int amount, float scale) {
		this.type = type;
		this.amount = amount;
		this.scale = scale;
		Refresh();
	}

	public void Refresh() {
		XPLevelDef xpLevelDef = CodexGeneral.instance.GetXPRankLevel(amount);

		mainIcon.config.scale = scale;
		mainIcon.SwapSprite(new GeekSpriteReference ("_IconSpritesManager", "icon_rank_" + xpLevelDef.id));

		if(type == Type.FULL || type == Type.HALF) {
			pipsInfo.SetActive(true);

			// With exactly two pips, the first two pip objects move to the dedicated two-pip
			// positions.
			if(xpLevelDef.attackRank.pips == 2) {
				pips[0].transform.localPosition = pip2Pos1.localPosition;
				pips[1].transform.localPosition = pip2Pos2.localPosition;
			}

			// Outer pip i shows when i is at most the rank's pip count and that count is above 1.
			// So a one-pip rank shows none and a three-pip rank shows all three.
			for(int i = 1; i <= 3; i++) {
				bool isActive = i <= xpLevelDef.attackRank.pips && xpLevelDef.attackRank.pips > 1;
				pips[i-1].gameObject.SetActive(isActive);
			}

			for(int i = 1; i <= 3; i++) {
				// Inner pips are further limited by the level's own pips. For example, rank pips 3
				// and level pips 2 light inner pips 1 and 2.
				bool isActive = i <= xpLevelDef.pips && i <= xpLevelDef.attackRank.pips && xpLevelDef.attackRank.pips > 1;
				innerPips[i-1].gameObject.SetActive(isActive);
			}
		} else {
			pipsInfo.SetActive(false);
		}
	}
}
