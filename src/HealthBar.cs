/*
 * Shows a health component as a bar that faces the camera, with width and colour set by each
 * OnHealthUpdated event. It stays on the Hidden layer until its first event, then moves to UI.
 * Once Init has set the health, the subscription follows the enabled state.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour 
{
	private Health health;

	private GeekSprite barSprite;
	
	public bool isForceShow = false;
	
	private float startScaleX = 2;

	private void Awake()
	{
		barSprite = GetComponent<GeekSprite>();
		gameObject.layer = LayerMask.NameToLayer( "Hidden" );
	}

	public void Init( Health health )
	{
		this.health = health;
		health.OnHealthUpdated += HandleOnHealthUpdated;

		if( isForceShow )
		{
			HandleOnHealthUpdated( (int)health.maxAmount, 1, new HealthUpdateInfo(){ type = HealthUpdateType.UPDATE });
		}
	}
	
	private void OnEnable()
	{
		if( health != null )
		{
			health.OnHealthUpdated += HandleOnHealthUpdated;
		}
	}
	
	private void OnDisable()
	{
		if( health != null )
		{
			health.OnHealthUpdated -= HandleOnHealthUpdated;
		}
	}
	
	private void HandleOnHealthUpdated( int health, float percent, HealthUpdateInfo info )
	{
		// Width is (percent + 0.03) × 2, so a live unit at 0% still shows a sliver. Death drops
		// the sliver, as does a reset unless the bar is forced, and an unforced reset also zeroes
		// the bar.
		float startPercent = 0.03f;
		if( info.type == HealthUpdateType.RESET && !isForceShow )
		{
			percent = 0;
			startPercent = 0;
		}
		else if( health <= 0 )
		{
			startPercent = 0;
		}

		gameObject.layer = LayerMask.NameToLayer( "UI" );

		barSprite.config.scaleX = ( percent + startPercent ) * startScaleX;

		float red = 1;
		float green = 1;
		// Above 0.7 the bar is green, and at or below 0.4 it is pure red.
		if( percent > 0.7f )
		{
			red = 0;
		}
		else if( percent > 0.4f )
		{
			red = 1;
			green = 1 - ( percent - 0.7f );
		}
		else
		{
			green = 0;
		}
		
		barSprite.config.color = new Color( red, green, 0, 1 );
		barSprite.UpdateColors();
		barSprite.RegenerateMesh();
	}
	
	private void Update()
	{
		transform.parent.forward = Camera.main.transform.forward;
		
		// Scale grows with camera distance and is 1 at 13 units, so the bar keeps a steady
		// on-screen size.
		float pct = ( Camera.main.transform.position - transform.parent.position ).magnitude / 13;
		transform.parent.localScale = Vector3.one * pct;
	}
}
