/*
 * A tab item tagged with the alliance panel it stands for, INFO by default.
 */
using UnityEngine;

public class AllianceTabItem : TabItem {
	public enum Type {
		INFO,
		CHAT,
		MISSIONS
	}

	public Type type = Type.INFO;
}
