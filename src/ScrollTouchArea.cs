/*
 * Turns pointer input on an InputElement into scrolling of the ScrollArea on the same object: a
 * press records the world position, each later move anchors the area and scrolls by the
 * world-space difference, and release or cancel hands the area momentum. Each LateUpdate also fits
 * an optional BoxCollider to the scroll area's bounds.
 */
using UnityEngine;

[RequireComponent( typeof( InputElement ) )]
[RequireComponent( typeof( ScrollArea ) )]
public class ScrollTouchArea : MonoBehaviour
{
	private Vector3 lastScrollPos;
	private ScrollArea scrollArea;
	private InputElement inputElement;

	// Use this for initialization
	void Awake()
	{
		// BoxCollider is not a required component, so this may be null; LateUpdate checks for
		// that.
		boxCollider = GetComponent<BoxCollider>();
		scrollArea = GetComponent<ScrollArea>();
		inputElement = GetComponent<InputElement>();
	}

	void OnEnable()
	{
		inputElement.inputAction += HandleInputAction;
	}

	void OnDisable()
	{
		inputElement.inputAction -= HandleInputAction;
	}

	public bool isCheckWindowOpen = false;

	void HandleInputAction( InputElement element, InputElement.InputAction action, IInput input )
	{
		// With isCheckWindowOpen set, input is ignored while a window is open or a map button is
		// in use.
		if( isCheckWindowOpen && WindowManager2.GetInstance().currentWindow != null )
			return;

		if( isCheckWindowOpen && Map.instance.isButtonInteracting )
			return;

		Vector3 wp = input.GetInputCamera().camera.ScreenToWorldPoint( new Vector3( input.GetPosition().x, input.GetPosition().y, 0 ) );

		if( action == InputElement.InputAction.UP || action == InputElement.InputAction.CANCELLED )
		{
			scrollArea.isAnchored = false;

			// order opposite as scroll area reverses inputs
			scrollArea.momentumX = -input.DeltaMovement().x * 0.1f;
			scrollArea.momentumY = -input.DeltaMovement().y * 0.1f;
		}
		else if( action == InputElement.InputAction.DOWN )
		{
			lastScrollPos = wp;
		}
		else
		{
			scrollArea.isAnchored = true;

			// The Vector3 difference is narrowed to its x and y.
			Vector2 mp = wp - lastScrollPos;
			scrollArea.ScrollBy( mp.x, mp.y );

			lastScrollPos = wp;
		}
	}

	Vector3 worldStartPoint;
	BoxCollider boxCollider;

	void LateUpdate()
	{
		if( boxCollider != null )
		{
			// Dividing by lossyScale undoes the object's scale, so width 10 at scale 2 gives a
			// local size of 5; the center is the scaled minimum plus half the size.
			boxCollider.size = new Vector3( scrollArea.boundExtents.width / transform.lossyScale.x, scrollArea.boundExtents.height / transform.lossyScale.y, 0.5f );
			boxCollider.center = new Vector3( scrollArea.boundExtents.xMin / transform.lossyScale.x + boxCollider.size.x * 0.5f, scrollArea.boundExtents.yMin / transform.lossyScale.y + boxCollider.size.y * 0.5f, 0.5f );
		}
	}
}
