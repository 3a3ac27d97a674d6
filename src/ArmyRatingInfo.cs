/*
 * Shows the village army rating in a text label, rewriting and committing the mesh only when the
 * value differs from the one last drawn.
 */
using UnityEngine;
using Client;

public class ArmyRatingInfo : MonoBehaviour
{
	public InputElement inputElement;
    public tk2dTextMesh amountLabel;
	public GeekSprite backgroundBar;
    /// <summary>
    /// Starts at -1 so the first Refresh draws, unless the rating itself is -1.
    /// </summary>
    private int prevAmount = -1;

    public void Refresh()
    {
        var newAmount = ClientManager.client.userData.village.GetArmyRating();

        if (newAmount != prevAmount)
        {
            amountLabel.text = newAmount.ToString();
            amountLabel.Commit();
            prevAmount = newAmount;
        }
    }
}
