/*
 * Opens the location info menu for its stored location when this map icon is clicked while no
 * other window is open. The location is private and set only by Init, so Init must run before any
 * click. Input is subscribed only while the component is enabled.
 */
using UnityEngine;
using Client.Data.Codex;
using Client;

public class IntroMineMapIcon : MonoBehaviour
{
	private LocationInfo locationInfo;
	public GeekSprite iconSprite;
	public InputElement inputElement;
	
	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if(WindowManager2.GetInstance().currentWindow != null)
			return;

		if(action == InputElement.InputAction.UP && input.IsConsideredClick() && element == inputElement )
		{
			OpenInfoWindow();
		}
	}
	
	private void OpenInfoWindow()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<LocationInfoMenu>(new LocationInfoMenuParams
		                                                                 {
			location = locationInfo
		});
	}
	
	public void Init(LocationInfo locationInfo)
	{
		this.locationInfo = locationInfo;
		
	}
}
