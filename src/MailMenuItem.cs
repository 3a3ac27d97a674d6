/*
 * Displays one mail entry in a list, with its subject, sender id, age and an attachment marker,
 * and opens the mail item menu when clicked. Init stores the mail and draws it through Refresh.
 * SetEnabled blocks clicks without unsubscribing from input.
 */
using UnityEngine;
using Client;
using Client.Data;

public class MailMenuItem : MonoBehaviour
{
	public InputElement inputElement;
	public tk2dTextMesh subjectLabel;
	public tk2dTextMesh fromLabel;
	public tk2dTextMesh timeLabel;
	public GameObject attachmentIcon;
	public Mail mailItem;
	public bool isEnabled = true;

	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}

	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}

	public void SetEnabled( bool isEnabled )
	{
		this.isEnabled = isEnabled;
	}

	void HandleinputAction( InputElement element, InputElement.InputAction action, IInput input )
	{
		if( !isEnabled )
			return;

		// Called for every action on an enabled item, not just clicks, before the click check
		// below.
		GlobalCameraInputHandler.CancelGUICameraInputs();
		if( action == InputElement.InputAction.UP && input.IsConsideredClick() && element == inputElement )
		{
			WindowManager2.GetInstance().OpenWindowOverlay<MailItemMenu>( new MailItemMenuParams
			                                                             {
				mailItem = mailItem
			} );
		}
	}

	public void Init( Mail mailItem )
	{
		this.mailItem = mailItem;
		Refresh();
	}

	public void Refresh()
	{
		subjectLabel.text = mailItem.subject;
		subjectLabel.Commit();

		fromLabel.text = mailItem.fromId; 
		fromLabel.Commit();

		// The value from SecondsUntil is negated and rounded before formatting as an age, so -90.4
		// is shown from 90 seconds.
		timeLabel.text = IntExtensions.FormatTimeLeft( Mathf.RoundToInt( -ClientManager.client.SecondsUntil(mailItem.dateAdded) ) ) + " AGO";
		timeLabel.Commit();

		// Hidden first, then shown if items or units are attached with no item decisions yet, or
		// troops are attached with no troop decisions yet.
		attachmentIcon.SetActive( false );
		if( mailItem.items.Count > 0 && mailItem.itemDecisions.Count == 0 )
			attachmentIcon.SetActive( true );
		if( mailItem.units.Count > 0 && mailItem.itemDecisions.Count == 0 )
			attachmentIcon.SetActive( true );
		if( mailItem.troops.Count > 0 && mailItem.troopDecisions.Count == 0 )
			attachmentIcon.SetActive( true );


	}
}
