/*
 * Shows a promotion passed in through PromoMenuParams: a character portrait and name, the promo's
 * processed message, and a main button that opens the promo's url and then closes the window. The
 * handler reads param, so the window must first be opened with these params through ProcessOpen.
 */
using UnityEngine;
using System.Collections;
using Client;
using Client.Data.Codex;

public class PromoMenuParams : Window2Params	 {
	public Promo promo;
}

public class PromoMenu : Window2 {
	
	public InputElement closeButton;
	public MeshRenderer characterIcon;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public InputElement mainButton;
	
	PromoMenuParams param;
	protected override void Enable (){
		mainButton.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable (){
		mainButton.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.RELEASE){
			
			if(element == closeButton){
				CloseSelf();
			}
			
			else if(element == mainButton){
				Application.OpenURL(param.promo.url);				
				CloseSelf();				
			}
			
		}
	}
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as PromoMenuParams;
		
		// The name of the person with id 1 becomes the title, and that person's icon becomes the
		// portrait.
		PersonInfo person = CodexPersons.instance.GetPerson(1);
		
		titleLabel.text = person.name.ToUpper();
		titleLabel.Commit();
		
		// This writes to the shared material, so every renderer that uses it shows this texture.
		// If the icon path loads nothing, the generic unknown icon is used.
		characterIcon.sharedMaterial.mainTexture = Resources.Load(person.GetIcon()) as Texture2D;
		if(characterIcon.sharedMaterial.mainTexture == null){
			characterIcon.sharedMaterial.mainTexture = Resources.Load("icon_unknown") as Texture2D;
		}
		characterIcon.sharedMaterial.SetFloat("_Alpha", 1.0f);
		
		
		bodyLabel.text = param.promo.message.ProcessGameText();
		bodyLabel.Commit();
		
		// The main button is hidden when the url is empty, so it can only be pressed when there is
		// a link to open.
		mainButton.gameObject.SetActive(param.promo.url.Length > 0);
		
		OnOpenComplete();
		yield break;
	}
}
