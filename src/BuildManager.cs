using System.Collections.Generic;
using UnityEngine;

public class BuildManager : MonoBehaviour {
	public BuildPack[] packs;

	public List<LevelData> levels;

	/// <summary>
	/// The first pass counts included levels to size the array. The second pass fills it.
	/// </summary>
	public string[] GetActiveLevels()
	{
		int count = 0;

		foreach (LevelData level in this.levels)
		{
			count += level.include ? 1 : 0;
		}

		string[] result = new string[count];

		count = 0;

		foreach (LevelData level in this.levels)
		{
			// get all active levels
			if (level.include)
			{
				result[ count ] = "Assets" + level.path;

				// if this level is default, set it to first in array
				if (level.isDefault)
				{
					result[ count ] = result[ 0 ];
					result[ 0 ] = "Assets" + level.path;
				}

				count ++;
			}

		}

		return result;
	}
}
