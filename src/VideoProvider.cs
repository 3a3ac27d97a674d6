/*
 * Base provider: checking does nothing, and playing returns false unless overridden.
 */
using UnityEngine;

public class VideoProvider {

	public int priority;
	public string location = string.Empty;

	public virtual void CheckInventory(bool isFire)
	{

	}

	internal virtual bool Play()
	{
		return false;
	}
}
