using UnityEngine;

/// <summary>
/// Only declares the display settings and per-interval counters for an FPS readout.
/// </summary>
[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
	// User flags
	public bool	updateColor			= true; // Do you want the color to change if the FPS gets low
	public bool	allowDrag			= true; // Do you want to allow the dragging of the FPS window
	/// <summary>
	/// Length of each averaging interval.
	/// </summary>
	public float	frequency			= 0.5f;	// The update frequency of the fps
	public int	nbDecimal			= 1;	// How many decimal do you want to display


	float accum	= 0; // FPS accumulated over the interval
	int frames	= 0; // Frames drawn over the interval
	Color color	= Color.white;
	string sFPS	= "";
	GUIStyle style;

	public Rect startRect = new Rect( 10f, 10f, 75f, 50f ); // The rect the window is initially displayed at.
}
