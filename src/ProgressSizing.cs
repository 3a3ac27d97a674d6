/*
 * Scales a sibling GeekSpriteWorldSizing's width to a fraction of its width at Awake;
 * SetValue(0.5) halves it.
 */
using UnityEngine;

public class ProgressSizing : MonoBehaviour 
{
	private float size;
	
	public GeekSpriteWorldSizing scale
	{
		get
		{
			return GetComponent<GeekSpriteWorldSizing>();	
		}
	}
	
	public float progress
	{
		get;
		private set;
	}
	
	void Awake()
	{
		size = scale.worldSizeX;
	}
	
	public void SetValue(float p)
	{
		progress = p;
		scale.worldSizeX = progress * size;
		scale.Rescale();
	}
	
}
