/*
 * Base for anything placed on the hex grid. It holds a def that carries position and rotation, a
 * per-instance uid and grid occupancy flags. Init stores the def through UpdateDef, which then
 * calls the ApplyDef hook.
 */
using UnityEngine;
using System.Collections.Generic;

public class HexEntity : MonoBehaviour {
	public GameObject targetObject;
	public List<HexVector> baseOffsets;
	public int rotationOffset = 60;

	public bool ignoreGrid;

	public event System.Action onUpdated;

	//Does it count as an occupied space on the hexGrid?
	protected int positionFlags = 0;

	HexEntityDef def;

	/// <summary>
	/// Reads and writes the def directly, so a def must be set first.
	/// </summary>
	public HexVector hexPosition {
		get { return def.position; }
		set { def.position = value; }
	}

	public int hexRotation {
		get { return def.rotation; }
		set { def.rotation = value; }
	}
	
	public virtual HexEntityDef definition {
		get { return def; }
		set { def = value; }
	}

	/// <summary>
	/// Counts every HexEntity woken since startup; the first one gets uid 1, the next 2.
	/// </summary>
	static int uidCount = 0;
	public int uid {
		get; private set;
	}
	
	protected virtual void Awake () {
		uidCount ++;
		uid = uidCount;
	}
	
	protected virtual void OnDestroy() {}
			
	public virtual void Init (HexEntityDef def) {
		UpdateDef (def);
	}

	public virtual void UpdateDef (HexEntityDef def) {
		this.def = def;
		ApplyDef ();
	}
	
	public virtual void ApplyDef () {}

	public virtual int GetPositionFlags() {
		return positionFlags;
	}
}
