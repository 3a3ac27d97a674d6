/*
 * Shows the player's trophy count from attack-rank stats in a label when Refresh is called.
 */
using Client;
using Client.Data.Codex;
using UnityEngine;

public class TrophyInfo : MonoBehaviour 
{
    public InputElement inputElement;
    public tk2dTextMesh amountLabel;
    public GeekSprite backgroundBar;
    
    /// <summary>
    /// Starting at -1 makes the first Refresh write the label for any non-negative trophy count.
    /// </summary>
    int prevAmount = -1;
    
    public void Refresh()
    {
        int amount = ClientManager.client.userData.stats.attackRank.trophies;
        if(amount != prevAmount){
            this.amountLabel.text = amount.ToString();
            this.amountLabel.Commit();
        }       
    }
}
