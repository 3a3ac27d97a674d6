/*
 * Adds two custom anchor alignments to ScaleInterface. PositionAnchor places each anchor and keeps
 * a reference to it, so it must run before AddInterfaceGameObject parents objects to that anchor.
 * On resize, UpdateHolders moves and scales only custom7.
 */
using UnityEngine;

public class GameScaleInterface : ScaleInterface
{
	private Transform custom6;
	private Transform custom7;
	
	public override void AddInterfaceGameObject(Transform targTransform, ScaleAlignment scaleAlignment)
	{
		base.AddInterfaceGameObject(targTransform, scaleAlignment);
		
		switch (scaleAlignment)
		{
			case ScaleAlignment.CUSTOM_6:
				ParentToAnchor(targTransform, scaleAlignment, custom6);
				break;
			case ScaleAlignment.CUSTOM_7:
				ParentToAnchor(targTransform, scaleAlignment, custom7);
				break;
		}
	}
	
	protected override void PositionAnchor(Transform anchor, ScaleAlignment scaleAlignment)
	{
		base.PositionAnchor(anchor, scaleAlignment);
		
		switch (scaleAlignment)
		{
			case ScaleAlignment.CUSTOM_6:
				// The offset is one twentieth of the size: a width of 1024 and a height of 768
				// give (51.2, -38.4, 0).
				anchor.localPosition = new Vector3(dimensions.width / 20f, -dimensions.height / 20f, 0);
				custom6 = anchor;
				break;
			case ScaleAlignment.CUSTOM_7:
				anchor.localPosition = new Vector3(dimensions.width / 20f, -dimensions.height / 20f, 0);
				custom7 = anchor;
				break;
		}	
	}
	
	protected override void UpdateHolders(int w, int h, float scaleF, float wFactor, float hFactor)
	{
		base.UpdateHolders(w, h, scaleF, wFactor, hFactor);
		
		// custom6 keeps the position it got in PositionAnchor. custom7 follows the new size, and
		// also scales by wFactor when scaleChildren is set.
		if (custom7 != null)
		{
			custom7.localPosition = new Vector3(w / 20f, -h / 20f, 0);
		}
		
		if (scaleChildren)
		{
			if (custom7 != null)
			{
				custom7.localScale = Vector3.one * wFactor;
			}
		}
	}
}
