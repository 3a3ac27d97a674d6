/*
 * Pops up a floating number or word for a health change, colored and worded by its kind. It then
 * drifts upward and removes itself after a short time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameHealthUpdateNotification : MonoBehaviour {
	public tk2dTextMesh label;

	Vector3 initScale;

	void Awake() {
		// The label's starting scale is kept so that each Init can restore it.
		initScale = label.scale;
	}

    public void Init(HealthUpdateInfo info) {
		// move it a tiny bit, so the labels roll around plz
		transform.position += Random.insideUnitSphere * 0.4f;

		// This value is used as is when the type is none of the three handled, while attacks last
		// 0.5 s and replenish and block last 1 s.
		float timeSpan = 0.7f;

		label.scale = initScale;
		if (info.type == HealthUpdateType.ATTACK) {
			label.color = Color.red;
			if (info.source != null) {
				// Damage from a defending source stays red and damage from an attacking source
				// turns white. Nature damage then overrides either color.
				switch (info.source.team.type) {
				case TeamType.DEFENCE:
					label.color = Color.red;
					break;
				case TeamType.ATTACK:
					label.color = Color.white;
					break;
				}
			}
			// if it's nature, use the nature damage color
			if (info.damageType == HealthDamageType.NATURE) {
				label.color = GameColours.NATURE_DAMAGE;
			}

			// A crit of 12.6 reads "CRIT!" above "13".
			label.text = (info.isCrit ? "CRIT!\n" : string.Empty) + Mathf.RoundToInt(info.amount).ToString();
			timeSpan = 0.5f;
		}
		else if (info.type == HealthUpdateType.REPLENISH) {
			label.color = new Color(0.9f, 0.3f, 0.6f);
			label.text = "+" + Mathf.RoundToInt(info.amount).ToString();
			timeSpan = 1.0f;
		}
		else if (info.type == HealthUpdateType.BLOCK) {
			label.color = new Color(0.5f, 0.5f, 0.5f);
			label.text = "BLOCK";
			timeSpan = 1.0f;
		}

		// A kill shot replaces both the color and the text whatever the type, but it keeps that
		// type's duration.
		if (info.isKillShot) {
			label.color = Color.red;
			label.text = "KILL SHOT";
		}

		label.Commit();

		StartCoroutine(Timeout(timeSpan));
    }

    IEnumerator Timeout(float delay) {

        iTween.MoveTo(gameObject, iTween.Hash("time", delay,
			"position", transform.position + (Vector3.up / 2f) + new Vector3(Random.Range(-0.3f, 0.3f), 0, 0),
			"easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(delay);

        Spawner2.Destroy2(gameObject);
    }
}
