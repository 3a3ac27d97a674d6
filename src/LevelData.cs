/*
 * Serializable scene entry: path, whether included, whether default.
 */
using System;

[Serializable]
public class LevelData
{
	public string path;
	public bool include;
	public bool isDefault;
}
