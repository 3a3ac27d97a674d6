/*
 * Shows one mission as a list row with title, status text, a ready tick and an icon. Init keeps
 * the mission and its info, then Refresh updates the mission's state and draws it. The icon comes
 * from MissionInfo.GetIconInfo for the mission type: either a sprite from one of two sprite
 * managers or a texture loaded from Resources. A click, while enabled, hides the hint arrow and
 * opens the mission details overlay on the core window manager.
 */
using UnityEngine;

using Client;
using Client.Data;
using Client.Data.Codex;

/// <summary>
/// Tells Refresh where to find the icon for a mission type: the sprite manager or Resources path,
/// the background sprite, and the scale applied to sprite icons.
/// </summary>
public class MissionIconInfo{
	public Type type;
	public string backgroundPath;
	public string iconPath;
	public float size;

	public enum Type{
		SPRITE_ICON,
		SPRITE_UI,
		RESOURCES
	}
}

public class MissionListItem : MonoBehaviour {
	public MeshRenderer itemIcon;
	public GeekSprite iconBG;
	public GeekSprite icon;
	public GeekSprite tick;
	
	public InputElement inputElement;
	public tk2dTextMesh titleLabel;
    public tk2dTextMesh statusLabel;
	
	public MissionDef mission;
	private MissionInfo missionInfo;
	
	public bool isEnabled = true;
	
	void OnEnable(){
		inputElement.inputAction += this.HandleinputAction;
	}
	
	void OnDisable(){
		inputElement.inputAction -= this.HandleinputAction;
	}
	
	public void SetEnabled(bool isEnabled){
		this.isEnabled = isEnabled;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(!isEnabled){
			return;
		}
		if (action == InputElement.InputAction.LEFT_UP && input.IsConsideredClick() && element == inputElement){
			GlobalAssetManager.GetInstance().HideHintArrow();
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<MissionDefMenu>(new MissionDefMenuParams{mission = mission});
		}
	}
	
	public void Init(MissionDef mission)
	{
		this.mission = mission;
		// The mission info is read once here; Refresh reuses it and does not read it again.
		this.missionInfo = mission.GetInfo();
		
		Refresh();
	}
	
	public void Refresh()
	{
		this.titleLabel.text = this.missionInfo.name;
		this.titleLabel.Commit();
		// State is updated first so that the ready flag and status text below are current.
		this.mission.UpdateState();
		bool isReady = this.mission.IsReadyToAction();
		this.tick.gameObject.SetActive(isReady);
		this.statusLabel.text = this.mission.GetStatus();
		this.statusLabel.Commit();
		
		// Both icon holders are hidden, then the switch shows the one that matches the icon type.
		this.icon.gameObject.SetActive(false);
		this.itemIcon.gameObject.SetActive(false);
		
		MissionIconInfo iconInfo = MissionInfo.GetIconInfo(this.missionInfo.type);
		
		// The background always comes from the UI sprite manager, whatever the icon type.
		this.iconBG.SwapSprite(new GeekSpriteReference("_UISpritesManager", iconInfo.backgroundPath));
		
		switch(iconInfo.type){
			case MissionIconInfo.Type.SPRITE_ICON:
				this.icon.gameObject.SetActive(true);
				this.icon.config.scale = iconInfo.size;
				this.icon.SwapSprite(new GeekSpriteReference("_IconSpritesManager", iconInfo.iconPath));
				break;
				
			case MissionIconInfo.Type.SPRITE_UI:
				this.icon.gameObject.SetActive(true);
				this.icon.config.scale = iconInfo.size;
				this.icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", iconInfo.iconPath));
				break;
			
			case MissionIconInfo.Type.RESOURCES:
				this.itemIcon.gameObject.SetActive(true);
				this.itemIcon.material.mainTexture = UnityEngine.Resources.Load(iconInfo.iconPath) as Texture2D;
				// Resources.Load returns null when nothing is at the path, so a known placeholder
				// texture is used instead.
				if(this.itemIcon.material.mainTexture == null){
					this.itemIcon.material.mainTexture = UnityEngine.Resources.Load("icon_unknown") as Texture2D;
				}
				break;
		}
	}
	
}
