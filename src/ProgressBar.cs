/*
 * Draws a bar as a full part and an empty part whose widths follow the fractional part of percent,
 * so values above 1 refill it. Each time the shown value crosses a whole number going up,
 * ProgressComplete receives that number. With a nonzero delay, Update eases the shown value,
 * previousPercent, toward percent.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
	public float width = 1f;
	private float _percent;
	public GeekSpriteWorldSizing empty;
	public GeekSpriteWorldSizing full;
	public float delay = 1f; // set to 0 for no animation

	public float percent 
	{ 
		get { return _percent; }
		set
		{
			_percent = value;
			if (delay.Approximately(0f))
			{
				UpdateValue(_percent);
				previousPercent = _percent;
			}
			else
				time = 0f;
		}
	}
	public float previousPercent;
	private float time;
	private float lastValue;

	void UpdateValue(float multi)
	{		
		// Going from 0.9 to 1.2, 0.9 is more than 0.2, so 1 is raised.
		if(lastValue % 1f > multi % 1f && previousPercent <= percent)
			RaiseProgressComplete(Mathf.FloorToInt(multi));

		lastValue = multi;
		multi = multi % 1f; //clamp percent to 0 - 1
		if (empty != null)
		{
			// The empty part sits at x = width and is sized to the rest of the bar.
			empty.transform.localPosition = new Vector3(width, 0, 0.1f);
			empty.worldSizeX = width * (1f - multi);
			empty.Rescale();
		}
		full.worldSizeX = width * multi;
		full.Rescale(); 
	}

	public void FromTo(float start, float end)
	{
		previousPercent = start;
		percent = end;
		UpdateValue(previousPercent);
	}

	public event Action<int> ProgressComplete;

	void RaiseProgressComplete(int amount)
	{
		if(ProgressComplete != null)
			ProgressComplete(amount);
	}

	void Start()
	{
		time = 0f;
		UpdateValue(previousPercent);
	}
	
	void Update()
	{
		if(time < 1f && delay != 0f)
		{
			time += Time.deltaTime / delay;
			time = Mathf.Clamp(time, 0f, delay);

			// Each frame lerps from the current shown value, so it moves fast at first and then
			// slows; this stops once time reaches 1.
			previousPercent = Mathf.Lerp(previousPercent, percent, time / delay);

			UpdateValue(previousPercent);
		}
	}
}
