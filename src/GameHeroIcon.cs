/*
 * Draws a hero's health as a green radial arc that spans up to 2.4 radians from a fixed offset.
 */
using UnityEngine;

public class GameHeroIcon : MonoBehaviour
{
	public Renderer heroRadial;

	private Hero3 hero;

	private float startAngleRad = 4.3f;
	private float maxAngle = 2.4f;
	private float targetRadialPercentage = 1f;
	private float currentRadialPercentage = 1f;
	private Color radialCol = Color.green;

	public void UpdateHealth(float percent) {
		targetRadialPercentage = percent;
	}

	private void Update() {
		// The arc jumps straight to the latest UpdateHealth value each frame, so a value of 0.5
		// clips it to 1.2 radians.
		currentRadialPercentage = targetRadialPercentage;

		heroRadial.material.SetFloat("_ClippingAngle", (currentRadialPercentage * maxAngle));
		heroRadial.material.SetFloat("_OffsetAngle", startAngleRad);
		heroRadial.material.SetColor("_Color", radialCol);
	}
}
