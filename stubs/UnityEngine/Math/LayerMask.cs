// Stand-in for Unity's UnityEngine.LayerMask (math only; no engine). Layers are a fixed table: Unity's built-in ones and the game's own from 8 up.
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] s_Names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Attackable", "Floor", "GUI", "Hero", "Hidden", "MenuItem0", "Placeable", "Terrain",
			"Unit", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal) {
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static string LayerToName(int layer) {
			if (layer < 0 || layer >= s_Names.Length) {
				return "";
			}
			return s_Names[layer];
		}

		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) {
				return -1;
			}
			return Array.IndexOf(s_Names, layerName);
		}
	}
}
