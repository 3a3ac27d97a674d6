/*
 * Counts down from a given number of seconds, showing the whole seconds left and a radial. It
 * posts OnGameTimeUp once when the time runs out.
 */
using UnityEngine;

public class GameTimerIcon : MonoBehaviour
{
	public static event System.Action OnTimeUp;
	
	public tk2dTextMesh timeLabel;
	public Renderer timeRadial;
	public GameObject pauseIcon;
	
	private float startAngleRad = 0f;
	private float targetRadialPercentage = 0f;
	private float currentRadialPercentage = 0f;
	
	private bool isRunning = false;
	
	private float maxTime;
	private float startTime;

	private float maxAngle = 2 * Mathf.PI;
	private Color radialCol = Color.white;
	
	public void Init(float maxTime) {
		this.maxTime = maxTime;
		
		// A negative maxTime hides the label and radial and never starts the countdown.
		if (maxTime < 0) {
			timeLabel.gameObject.SetActive(false);
			timeRadial.gameObject.SetActive(false);
		}
		else
			StartTimer();
	}
	
	public void StartTimer() {
		// Restarting resets the start time, so the countdown begins again from the full maxTime.
		startTime = Time.time;
		isRunning = true;
		
		pauseIcon.SetActive(false);
	}
	
	public void StopTimer() {
		isRunning = false;
	}
	
	public int GetTimeElapsed() {
		return Mathf.FloorToInt(Time.time - startTime);
	}
	
	private void Update() {
		if (!isRunning)
			return;
		
		// With maxTime 60, 59.3 s elapsed shows 0. At 60.2 s the value is -1, which stops the
		// timer, so the message is posted only once.
		int finalTimer = Mathf.FloorToInt(maxTime - (Time.time - startTime));
		
		if (finalTimer < 0) {
			StopTimer();
			Messenger.postMessage(GameMessageType.OnGameTimeUp);
			return;
		}
		
		timeLabel.text = finalTimer.FormatTimer();
		timeLabel.Commit();
		
		
		currentRadialPercentage += (targetRadialPercentage - currentRadialPercentage) / (Time.deltaTime * 6000);
		
		timeRadial.material.SetFloat("_ClippingAngle", (startAngleRad * 2) + (currentRadialPercentage * (maxAngle)));
		timeRadial.material.SetColor("_Color", radialCol);
	}
}
