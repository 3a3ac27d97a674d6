/*
 * Holds one gold purchase option and shows its amount as the button title; other code can read the
 * stored info, but only Init sets it.
 */
using UnityEngine;
using Client.Data.Codex;

public class GoldPurchaseButton : MonoBehaviour
{
    public InputElement inputElement;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh costLabel;

    public GoldPurchaseInfo goldPurchaseInfo { get; private set; }

    public void Init(GoldPurchaseInfo goldPurchaseInfo)
    {
        this.goldPurchaseInfo = goldPurchaseInfo;

        titleLabel.text = goldPurchaseInfo.amount.ToString();
        titleLabel.Commit();
    }
}
