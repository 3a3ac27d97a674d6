/*
 * Animates a transform's local scale between two vectors using DTween's eased progress, applying
 * the start scale at once on every setup call; the relative forms add the given vector to the
 * current scale. completeDestroy is inherited unchanged, so it does not set the target scale
 * first.
 */
using UnityEngine;

public class DScaleTween : DTween 
{
	private Vector3 newScale;
	private Vector3 startScale;

	public void scaleTo( Vector3 newScale )
	{
		this.newScale = newScale;
		startScale = new Vector3( transform.localScale.x, transform.localScale.y, transform.localScale.z );
		
		tweenReady();
	}
	
	public void scaleToRelative( Vector3 newScale )
	{
		startScale = new Vector3( transform.localScale.x, transform.localScale.y, transform.localScale.z );
		this.newScale = startScale + newScale;
		
		tweenReady();
	}
	
	public void scaleFrom( Vector3 newScale )
	{
		startScale = newScale;
		this.newScale = new Vector3( transform.localScale.x, transform.localScale.y, transform.localScale.z );
		tweenReady();
	}
	
	public void scaleFromRelative( Vector3 scale )
	{
		newScale = transform.localScale;
		startScale = transform.localScale + scale;
		tweenReady();
	}

	void tweenReady()
	{
		transform.localScale = startScale;
	}

	protected override void onProgress( float progress )
	{
		base.onProgress( progress );
		
		// With start (1,1,1), target (2,2,2) and eased progress 0.5, the scale is (1.5,1.5,1.5).
		transform.localScale = (startScale + ( newScale - startScale ) * progress);
	}
}
