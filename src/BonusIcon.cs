/*
 * A single bonus line with an icon. Init stores the bonus, swaps in the icon sprite for its type
 * and shows its amount. Refresh can also compare it against a second bonus of the same type,
 * showing the second amount and the gain.
 */
using UnityEngine;
using Client.Data.Codex;

public class BonusIcon : MonoBehaviour {
	public InputElement inputElement;
	public GeekSprite geekSprite;
	public Bonus bonus;

	public tk2dTextMesh descriptionLabel;

	void OnEnable() {
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable() {
		inputElement.inputAction -= HandleinputAction;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Every event on the element cancels all global camera inputs, whatever the action.
		GlobalCameraInputHandler.CancelAllInputs();

		if(action == InputElement.InputAction.DOWN) {
			if(element == inputElement) {
				
			}
		}
	}

	public void Init(Bonus bonus) {
		this.bonus = bonus;

		// A null bonus is stored but nothing is drawn, and Refresh is not called, because Refresh
		// reads bonus1.type.
		if(bonus == null) return;

		string iconSprite = Bonus.GetIconSprite(bonus.type);
		geekSprite.SwapSprite(new GeekSpriteReference ("_IconSpritesManager", iconSprite));

		Refresh(bonus, null);
	}

	/// <summary>
	/// bonus1 must be non-null, while bonus2 is optional. With bonus2, its amount is shown plus the
	/// difference when amounts differ, so Health 100 versus 120 shows "Health: 120 HP (+20 HP)".
	/// Types not listed keep the old text but still commit.
	/// </summary>
	public void Refresh(Bonus bonus1, Bonus bonus2) {
		switch(bonus1.type) {
		case Bonus.Type.HealthFixed:
			descriptionLabel.text = "Health: " + ((bonus2 != null) ? bonus2.amount : bonus1.amount) + " HP" + ((bonus2 != null && bonus2.amount != bonus1.amount) ? (" (+" + (bonus2.amount-bonus1.amount) + " HP)") : string.Empty);
			break;

		case Bonus.Type.HealthPer:
			descriptionLabel.text = "Health: " + ((bonus2 != null) ? bonus2.amount : bonus1.amount) + "%" + ((bonus2 != null && bonus2.amount != bonus1.amount) ? (" (+" + (bonus2.amount-bonus1.amount) + "%)") : string.Empty);
			break;

		case Bonus.Type.AttackCrit:
			descriptionLabel.text = "Crit Chance: " + ((bonus2 != null) ? bonus2.amount : bonus1.amount) + "%" + ((bonus2 != null && bonus2.amount != bonus1.amount) ? (" (+" + (bonus2.amount-bonus1.amount) + "%)") : string.Empty);
			break;

		case Bonus.Type.MoveSpeed:
			descriptionLabel.text = "Run Speed: " + ((bonus2 != null) ? bonus2.amount : bonus1.amount) + "%" + ((bonus2 != null && bonus2.amount != bonus1.amount) ? (" (+" + (bonus2.amount-bonus1.amount) + "%)") : string.Empty);
			break;

		case Bonus.Type.DamagePer:
			descriptionLabel.text = "Damage: " + ((bonus2 != null) ? bonus2.amount : bonus1.amount) + "%" + ((bonus2 != null && bonus2.amount != bonus1.amount) ? (" (+" + (bonus2.amount-bonus1.amount) + "%)") : string.Empty);
			break;

		case Bonus.Type.DamageFixed:
			// Fixed damage has no unit suffix, unlike the percentage cases.
			descriptionLabel.text = "Damage: " + ((bonus2 != null) ? bonus2.amount : bonus1.amount) + string.Empty + ((bonus2 != null && bonus2.amount != bonus1.amount) ? (" (+" + (bonus2.amount-bonus1.amount) + ")") : string.Empty);
			break;
		}
		descriptionLabel.Commit();
	}
}
