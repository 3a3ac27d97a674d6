/*
 * A single tab whose three-slice sprites and position switch between a selected and an idle look.
 * Start captures the resting positions, and Enable and Disable then reapply sprites and position
 * from those positions.
 */
using UnityEngine;

public class TabItem : MonoBehaviour
{
	/// <summary>
	/// An idle tab moves up by this many units and its info text moves down by the same amount.
	/// </summary>
	private float Y_OFFSET = 1.6f;

	public InputElement inputElement;
	private GeekSprite3Slice threeSlice;
	public GeekSprite leftSprite;
	public GeekSprite middleSprite;
	public GeekSprite rightSprite;

	public GameObject infoText;
	public tk2dTextMesh infoLabel;

	private Vector3 startPos = Vector3.zero;
	private Vector3 infoTextStartPos;

	public bool isVertical;

	private bool isEnabled = true;
	private bool hasStarted;

	public void Start()
	{
		threeSlice = GetComponentInChildren<GeekSprite3Slice>();
		if (!hasStarted)
		{
			// The selected position is the one the tab has at Start. Idle positions are always
			// computed from it, so repeated Disable calls don't stack offsets.
			startPos = transform.localPosition;
		}

		if (infoText != null)
		{
			infoTextStartPos = infoText.transform.localPosition;
		}

		UpdateSprites();
		UpdatePosition();
	}

	public virtual void Enable()
	{
		isEnabled = true;
		UpdateSprites();
		UpdatePosition();
	}

	public virtual void Disable()
	{
		isEnabled = false;
		UpdateSprites();
		UpdatePosition();
	}

	protected virtual void UpdatePosition()
	{
		if (isEnabled)
		{
			transform.localPosition = startPos;
			if (infoText != null)
			{
				infoText.transform.localPosition = infoTextStartPos;
			}
			if (infoLabel != null)
			{
				infoLabel.color = GameColours.UI_TAB_ACTIVE;
			}
		}
		else
		{
			// Offsets are applied to copies of the start positions, so toggling back to enabled
			// restores the exact originals.
			Vector3 newPos = startPos;
			Vector3 newInfoPos = infoTextStartPos;

			if (isVertical)
			{
				newPos.y += Y_OFFSET;
			}
			else
			{
				newPos.y += Y_OFFSET;
			}
			
			newInfoPos.y -= Y_OFFSET;
			
			transform.localPosition = newPos;
			if (infoText != null)
			{
				infoText.transform.localPosition = newInfoPos;
			}
			if (infoLabel != null)
			{
				infoLabel.color = GameColours.UI_TAB_INACTIVE;
			}
		}
	}
	
	protected virtual void UpdateSprites()
	{
	
		// The sprite names pick vertical or horizontal art and selected or idle art. The vertical
		// tab's bottom and top pieces take the place of the left and right pieces.
		leftSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isVertical ? (isEnabled ? "tab_vertical_selected_bottom" : "tab_vertical_idle_bottom") : (isEnabled ? "tab_selected_left" : "tab_idle_left")));
		middleSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isVertical ? (isEnabled ? "tab_vertical_selected_middle" : "tab_vertical_idle_middle") : (isEnabled ? "tab_selected_middle" : "tab_idle_middle")));
		rightSprite.SwapSprite(new GeekSpriteReference("_UISpritesManager", isVertical ? (isEnabled ? "tab_vertical_selected_top" : "tab_vertical_idle_top") : (isEnabled ? "tab_selected_right" : "tab_idle_right")));

		middleSprite.RegenerateMesh();
		// The middle mesh and the three-slice layout are regenerated after the swap so that the
		// new sprites are drawn.
		threeSlice.HandleSpriteRegeneration();
	}
}
