/*
 * Stores a Bonus from Init. HealUnits replenishes health by bonus.amount for each offensive
 * attacker whose target position is closer than 3 units to the totem.
 */
using UnityEngine;
using Client.Data.Codex;
using Client;

public class HealingTotem : MonoBehaviour
{
	Bonus totemBonus;

	public void Init(Bonus totemBonus)
	{
		this.totemBonus = totemBonus;
	}

	void RefreshModel()
	{
	}

	void HealUnits()
	{
		for(int i = GameSceneManager.instance.offensiveAttackers.Count - 1; i >= 0; i--)
		{
			var t = GameSceneManager.instance.offensiveAttackers[i];
			float dist = Vector3.Distance(transform.position, t.targetPosition.position);
			if (dist < 3.0f) {	
				t.health.Replenish(totemBonus.amount);
			}
		}
	}

}
