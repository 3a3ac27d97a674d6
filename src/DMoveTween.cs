/*
 * Animates a transform's local position between a start point and an end point, driven each frame
 * by DTween's eased progress. Each setup method fixes both ends and snaps the object to the start
 * at once. The relative forms add the given vector to the current position.
 */
using UnityEngine;

public class DMoveTween : DTween 
{
	private Vector3 newPosition;
	private Vector3 startPosition;
	
	public void moveTo( Vector3 newPosition )
	{
		this.newPosition = newPosition;
		startPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z );
		
		tweenReady();
	}
	
	public void moveToRelative( Vector3 newPosition )
	{
		startPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z );
		// From (1,0,0), moveToRelative((2,0,0)) tweens from (1,0,0) to (3,0,0).
		this.newPosition = startPosition + newPosition;
		
		tweenReady();
	}
	
	public void moveFrom( Vector3 newPosition )
	{
		startPosition = newPosition;
		this.newPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z );
		tweenReady();
	}
	
	public void moveFromRelative( Vector3 position )
	{
		newPosition = transform.localPosition;
		startPosition = transform.localPosition + position;
		tweenReady();
	}

	void tweenReady()
	{
		transform.localPosition = startPosition;
	}
	
	public override void completeDestroy()
	{
		transform.localPosition = newPosition;
		base.completeDestroy();
	}
	
	protected override void onProgress( float progress )
	{
		base.onProgress( progress );
		
		// Eased progress above 1, such as EASEOUTBACK's overshoot, places the object past the end
		// point before it settles.
		transform.localPosition = (startPosition + ( newPosition - startPosition ) * progress);
	}
}
