/*
 * Horizontal slider. Dragging the handle moves it along x within a span of length centred on this
 * transform. Each move reports a 0-to-1 position through onUpdate and an optional ProgressSizing
 * bar. SetPosition places the handle from a fraction, and OnDrawGizmos outlines the track in the
 * editor.
 */
using UnityEngine;

public class SilderInputElement : MonoBehaviour 
{

	public event System.Action<float> onUpdate;
	public float length;
	public float halfLength { get { return length * .5f; } }
	public InputElement handle;
	public ProgressSizing bar;

	void OnEnable()
	{
		handle.inputAction += HandleInputInputAction;
	}

	void Start()
	{
		handle.removeOnOut = false;
		UpdateBar();
	}

	void OnDisable()
	{
		handle.inputAction -= HandleInputInputAction;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(transform.position, new Vector3(length, .5f, .5f));
	}

	void HandleInputInputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Converts the input's screen position to world space with the input's camera, and only x
		// is used.
		Vector3 t = input.GetInputCamera().camera.ScreenToWorldPoint(new Vector3(input.GetPosition().x, input.GetPosition().y, 0));

		if(action == InputElement.InputAction.DOWN)
		{
		}
		else if(action == InputElement.InputAction.MOVE)
		{
			// Clamps x to the track. With centre 0 and length 4, the handle stays between -2 and
			// 2.
			handle.transform.position = new Vector3(Mathf.Max(Mathf.Min(t.x, transform.position.x + halfLength), transform.position.x - halfLength),
                                                            handle.transform.position.y,
                                                            handle.transform.position.z);
			UpdateBar();
		}
	}

	public void SetPosition(float p)
	{
		// p of 0 puts the handle at the left end and p of 1 at the right end. With centre 0 and
		// length 4, p of 0.25 gives x of -1.
		handle.transform.position = new Vector3(transform.position.x - halfLength + length * p,
		                                        handle.transform.position.y,
		                                        handle.transform.position.z);
		UpdateBar();
	}

	void UpdateBar()
	{
		// With centre 0 and length 4, handle x of 1 gives 1 - (0 - (1 - 2))/4 = 0.75. The left end
		// gives 0 and the right end gives 1.
		float p = 1 - (transform.position.x - (handle.transform.position.x - halfLength))/length;
		if(onUpdate != null)
		{
			onUpdate(p);
		}

		// onUpdate has already fired, so listeners get the value even when no bar is set.
		if(bar == null)
		{
			return;
		}
		bar.SetValue(p);
	}


}
