/*
 * Draws a rank icon from an XP level. Refresh looks up the attack rank for that level, then sets
 * the title and the "icon_rank_" sprite. FULL shows title and progress percent, HALF shows only
 * the percent, and SHORT shows neither.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class AttackRankIcon : MonoBehaviour {
	public enum Type {
		FULL,
		SHORT,
		HALF
	}

	public tk2dTextMesh titleLabel;
	public GeekSprite mainIcon;

	public tk2dTextMesh percentLabel;

	Type type;
	int xpLevel;
	float scale;

	public void Init(int xpLevel) {
		Init(Type.SHORT, xpLevel);
	}

	public void Init(Type type, int xpLevel) {
		Init(type, xpLevel, 48);
	}

	public void Init(Type type, int xpLevel, float scale) {
		this.type = type;
		this.xpLevel = xpLevel;
		this.scale = scale;
		Refresh();
	}

	public void Refresh() {
		AttackRankLevelInst arLevelInst = CodexGeneral.instance.GetAttackRankByXPLevel(xpLevel);

		titleLabel.text = arLevelInst.level.title;
		titleLabel.Commit();

		mainIcon.config.scale = scale;
		mainIcon.SwapSprite(new GeekSpriteReference ("_IconSpritesManager", "icon_rank_" + arLevelInst.levelId));

		if(type == Type.FULL || type == Type.HALF) {
			// A negative previousLevelAmount hides the percent label.
			if(arLevelInst.previousLevelAmount >= 0) {
				percentLabel.gameObject.SetActive(true);
				// Progress within the rank is computed as (xpLevel - previous) / (level.amount -
				// previous) × 100, rounded. For example, xpLevel 150, previous 100 and amount 200
				// gives "50%".
				percentLabel.text = Mathf.RoundToInt((float)(xpLevel-arLevelInst.previousLevelAmount)/(float)(arLevelInst.level.amount-arLevelInst.previousLevelAmount)*100f) + "%";
				percentLabel.Commit();
			} else {
				percentLabel.gameObject.SetActive(false);
			}

			if(type == Type.FULL) {
				titleLabel.gameObject.SetActive(true);
			} else {
				titleLabel.gameObject.SetActive(false);
			}
		} else {
			percentLabel.gameObject.SetActive(false);
			titleLabel.gameObject.SetActive(false);
		}
	}
}
