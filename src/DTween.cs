/*
 * Base for tween components: Update waits out the delay, adds elapsed time, turns it into progress
 * from 0 to 1, eases it and passes it to the overridable onProgress. At full progress it fires
 * onComplete once and removes only this component.
 */
using UnityEngine;

public class DTween : MonoBehaviour 
{
	public delegate void Complete();

	protected float time = 0f;

	public float delay = 0f;

	public float duration = 1f;

	public enum Easing { LINEAR, EASEOUTBACK, EASEINBACK, EASEOUTSINE };
	public Easing easing = Easing.EASEOUTBACK;

	
	public event Complete onComplete;
	
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(delay > 0f)
			delay -= Time.deltaTime;
		
		if(delay < 0f)
		{
			// Time that ran past the end of the delay carries into the elapsed time.
			time += -delay;
			delay = 0f;
		}
		
		if(delay != 0f)
			return;
		
		time += Time.deltaTime;
		
		float progress = time / duration;
		// With duration 2 and time 0.5, progress is 0.25.
		progress = Mathf.Clamp(progress, 0, 1);

		if(easing == Easing.EASEOUTBACK)
			onProgress(easeOutBack(0f, 1f, progress));
		else if(easing == Easing.EASEINBACK)
			onProgress(easeInBack(0f, 1f, progress));
		else if(easing == Easing.EASEOUTSINE)
			onProgress(easeOutSine(0f, 1f, progress));
		else 
			onProgress(progress);
		
		if(progress >= 1f)
		{
			if(onComplete != null)
				onComplete();

			onComplete = null;
			// Removes only this component; completeDestroy removes the whole GameObject.
			Destroy(this);
		}
	}
	
	public virtual void completeDestroy()
	{
		Destroy(this.gameObject);
	}

	void OnDestroy()
	{
		onComplete = null;
	}
	
	protected virtual void onProgress( float progress )
	{
		
	}
	

	private float easeOutSine(float start, float end, float value){
		// With start 0 and end 1 this reduces to sin(value·π/2), rising from 0 to 1 and slowing
		// near the end.
		return (start - end) * Mathf.Sin(value / (start - end) * (Mathf.PI * 0.5f));
	}

	private float easeInBack(float start, float end, float value){
		return easeOutBack(end, start, end - (value - start));
	}
	
	/// <summary>
	/// With start 0 and end 1, progress 0 gives 0, 1 gives 1 and 0.5 gives about 1.088: the
	/// overshoot past the target.
	/// </summary>
	private float easeOutBack(float start, float end, float value){
		float s = 1.70158f;
		end -= start;
		value = (value) - 1f;
		return end * ((value) * value * ((s + 1f) * value + s) + 1f) + start;
	}
}
