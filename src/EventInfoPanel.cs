/*
 * Shows an event's name, description and a countdown, comparing the event's start and expiry with
 * server-adjusted UTC seconds. CustomInit must provide the event before RefreshDisplay runs.
 */
using UnityEngine;
using Client.Data.Codex;

public class EventInfoPanel : TabPanel
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh timerPreLabel;
	public tk2dTextMesh timerLabel;

	private EventInfo eventInfo;

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		switch (action)
		{
		case InputElement.InputAction.RELEASE:
			break;
		}
	}
	
	public void CustomInit(EventInfo eventInfo)
	{
		this.eventInfo = eventInfo;
	}

	public override void RefreshDisplay ()
	{
		titleLabel.text = eventInfo.name;
		titleLabel.Commit();

		descriptionLabel.text = eventInfo.description;
		descriptionLabel.Commit();

		// After expiry no time is shown. Before the start it counts down to the start, and
		// otherwise it counts down to expiry. Example: start 1000 and now 400 gives "Starts in"
		// over 600 seconds; a now equal to the expiry still counts as running.
		if (Client.ClientManager.client.serverAdjustedUTC.sec > eventInfo.expiryDate.sec) {
			timerPreLabel.text = "Event finished!";
			timerLabel.text = string.Empty;
		} else if (eventInfo.startDate.sec > Client.ClientManager.client.serverAdjustedUTC.sec) {
			timerPreLabel.text = "Starts in";
			string timeLeft = (eventInfo.startDate.sec - Client.ClientManager.client.serverAdjustedUTC.sec).FormatTimeLeft();
			timerLabel.text = timeLeft;

		} else {
			timerPreLabel.text = "Ends in";
			string timeLeft = (eventInfo.expiryDate.sec - Client.ClientManager.client.serverAdjustedUTC.sec).FormatTimeLeft();
			timerLabel.text = timeLeft;

		}

		timerPreLabel.Commit();
		timerLabel.Commit();
	}
}
