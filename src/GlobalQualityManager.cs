using System;
using UnityEngine;

/** GlobalQualityManager
 *  This class is a manually managed Singleton that handles autoloading of presets to adaptive the speed of the game.
*/

public class GlobalQualityManager : StaticScript
{
	private static GlobalQualityManager instance;
	public static GlobalQualityManager GetInstance()
	{
		if (instance == null)
			instance = ResourceScriptManager.GetInstance<GlobalQualityManager>(Application.isPlaying);
		return instance;
	}
	
	void Awake()
	{
		/** If the application is playing manually create for test purposes. */
		if (instance == null)
		{
			instance = this;
		}
		
		base.Awake();
		
		Init();
	}
	
	
	public static event Action<int> OnQualityChanged;
	static int defaultQuality = 2;
	static int curQuality = 2;
	
	void Init()
	{
		// Restores the saved level, falling back to 2 when none was stored.
		SetQuality(PlayerPrefs.GetInt("quality", defaultQuality));
	}
	
	public int GetQuality()
	{
		return curQuality;
	}
	
	public void SetQuality(int newQuality)
	{
		curQuality = newQuality;
		UpdateQuality();
	}
	
	public void ChangeQuality(int change)
	{
		curQuality += change;
		UpdateQuality();
	}
	
	/// <summary>
	/// Valid levels are 1 to 3. An out-of-range value is only clamped: the level is not applied and
	/// no event fires on that call. For example, +1 from 3 stays 3 silently. The value is always
	/// saved.
	/// </summary>
	void UpdateQuality()
	{
		if (curQuality<1)
		{
			curQuality = 1;
		}
		else if (curQuality>3)
		{
			curQuality = 3;
		}
		else
		{
			QualitySettings.SetQualityLevel(curQuality);
			if (OnQualityChanged!=null)
				OnQualityChanged(curQuality);
		}
		PlayerPrefs.SetInt("quality", curQuality);
	}
	
	/// <summary>
	/// Steps 1, 2, 3, then back to 1; any other value is left for UpdateQuality to clamp.
	/// </summary>
	public void Cycle()
	{
		if (curQuality==1)
			curQuality=2;
		else if (curQuality==2)
			curQuality=3;
		else if (curQuality==3)
			curQuality=1;
		UpdateQuality();
	}
}
