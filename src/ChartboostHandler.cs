/*
 * Creates one ChartboostHandler on a new GameObject the first time Init runs, and later calls do
 * nothing.
 */
using UnityEngine;

public class ChartboostHandler : StaticScript {

	private static ChartboostHandler instance;

	public static void Init()
	{
		if(instance == null)
		{
			instance = new GameObject().AddComponent<ChartboostHandler>();
		
		}
	}

}
