/*
 * Updates a gold-cost button: the background style follows whether the requirement is met, then
 * the label, gold cost and remaining time are shown.
 */
using UnityEngine;

    public class GoldCostButton : MonoBehaviour
    {
        public InputElement inputElement;
        public GeekSprite9Slice geek9Slice;
        public tk2dTextMesh mainLabel;
        public UICurrencyText uiGoldText;
        public UITimeText uiTimeText;

        public void Refresh(string label,  int goldCost,string timeLeft, bool isReqMet)
        {

            if (isReqMet)
            {
                geek9Slice.ChangeToGold();
            }
            else
            {
                geek9Slice.ChangeToLocked();
            }
            geek9Slice.Rescale();

            // The label is upper-cased before display, and Commit applies it to the mesh.
            mainLabel.text = label.ToUpper();
            mainLabel.Commit();

            uiGoldText.UpdateValue(goldCost);
            uiTimeText.UpdateValue(timeLeft);
        }

    }
