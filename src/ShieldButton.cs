/*
 * A button showing a shield's upper-cased name and its crystal cost. Init must run before the
 * labels show anything.
 */
using Client.Data.Codex;
using UnityEngine;

public class ShieldButton : MonoBehaviour
{
	public ShieldInfo shieldInfo { get; private set; }
	public InputElement inputElement;
	public tk2dTextMesh titleLabel;
	public UICurrencyText costLabel;

	public void Init(ShieldInfo shieldInfo)
	{
		this.shieldInfo = shieldInfo;

		titleLabel.text = shieldInfo.name.ToUpper();
		titleLabel.Commit();
		// Takes the amount from the first cost in the list whose type is Crystal.
		costLabel.UpdateValue(shieldInfo.costs.Find((obj) => { return obj.type == Cost.Type.Crystal; }).amount);
	}
}
