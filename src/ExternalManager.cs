/*
 * Fetches the ExternalManager from ResourceScriptManager the first time it is asked for, then
 * keeps it in a static field.
 */
using UnityEngine;


public class ExternalManager : StaticScript
{
	private static ExternalManager instance;
	
	public static ExternalManager GetInstance()
	{
		if(instance == null)
		{
			instance = ResourceScriptManager.GetInstance<ExternalManager>(Application.isPlaying);
		}
		
		return instance;
	}
}
