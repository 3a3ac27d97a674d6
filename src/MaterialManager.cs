/*
 * Holds inspector lists for four quality levels: material, shader and texture settings, and name
 * lists. It runs UpdateCurrentSettings once when the component starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialManager : MonoBehaviour {
	public enum Quality
	{
		Low,
		Medium,
		High,
		VeryHigh
	};
	
	[System.Serializable]
	public class MaterialSetting
	{
		public Material material;
		public Shader shader;
		public string texture;
	}

	public MaterialSetting[] lowSettings;
	public MaterialSetting[] medSettings;
	public MaterialSetting[] highSettings;
	public MaterialSetting[] vhighSettings;

	public List<string> low;
	public List<string> med;
	public List<string> high;
	public List<string> vhigh;
	
	// Use this for initialization
	void Start () {
		UpdateCurrentSettings ();
	}

	public void UpdateCurrentSettings ()
	{
		
	}
}
