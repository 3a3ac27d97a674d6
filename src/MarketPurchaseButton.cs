/*
 * Colours a market button's sprite gold when its requirement is met, and locked otherwise.
 */
using UnityEngine;

public class MarketPurchaseButton : MonoBehaviour 
{
    public InputElement inputElement;
    public GeekSprite9Slice sprite;
    
    public void Refresh(bool isReqMet)
    {    
        if (isReqMet) {
            this.sprite.ChangeToGold();
        }else{
            this.sprite.ChangeToLocked();
        }
    }
}
