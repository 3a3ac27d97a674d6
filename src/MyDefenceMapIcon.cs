/*
 * Drives one owned defence's icon on the map: a gold radial showing how full the mine is, and a
 * pop-up sub menu with collect, edit, log, repair and level buttons. Init must run before the icon
 * is used, because Refresh and Update read myDefence. Refresh sets which buttons and icons show,
 * depending on whether the defence is looted. Taps on all buttons go through one handler, which
 * calls the matching action; the actions then call Refresh or close the sub menu. Update eases the
 * radial fill toward targetRadialPercentage every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client;

public class MyDefenceMapIcon : MonoBehaviour {
  public InputElement inputElement;
  public GameObject subMenu;
  public InputElement editButton;
  public InputElement logButton;
  public InputElement collectButton;
  public tk2dTextMesh collectAmountLabel;
  public InputElement repairButton;
  public InputElement instaFillButton;
  public UICurrencyText repairCostAmount;
  public GeekSprite shieldedIcon;
  public InputElement shieldButton;
  public tk2dTextMesh shieldLabel;
  public UserDefenceDef myDefence;
  public Renderer goldRadial;
  public Renderer shieldRadial;
  public InputElement levelButton;
  public tk2dTextMesh levelLabel;
  public GeekSprite lootedIcon;

  /// <summary>
  /// Holds its default of 0 here, so the clipping angle in Update comes only from
  /// currentRadialPercentage times maxAngle.
  /// </summary>
  private float startAngleRad;
  private float maxAngle=Mathf.PI*2;
  /// <summary>
  /// Fill fraction the radial eases toward. Init and Refresh set it from the defence, and
  /// AnimateCollectingGold sets it to 0.
  /// </summary>
  private float targetRadialPercentage;
  private float currentRadialPercentage;
  private Color radialCol=Color.white;
  /// <summary>
  /// While true, Refresh returns at once and leaves the icon state alone.
  /// </summary>
  private bool isAnimatingCollection;
  /// <summary>
  /// Set by the dialogue callback in ShowAttackedDialogue. The next looted click uses it once to
  /// point the hint arrow at the log button.
  /// </summary>
  private bool isPromptLogs;
  /// <summary>
  /// The looted state from the previous Refresh, so the looted alert opens only when the defence
  /// changes from not looted to looted.
  /// </summary>
  private bool isLooted;
  /// <summary>
  /// Set by QueueHint. OpenActiveState uses UPGRADE_MINE once, and OpenLevelInfo passes the value
  /// to the info menu.
  /// </summary>
  private HintArrow.Type hintType;
  
  void Awake() {
    // The sub menu starts hidden; the first click flips it open.
    subMenu.gameObject.SetActive(false);
    // Sets up the radial shader to fill clockwise from an offset of PI, with the anchor at the
    // quad's centre.
    goldRadial.material.SetFloat("_Clockwise", 1);
    goldRadial.material.SetFloat("_OffsetAngle", Mathf.PI);
    goldRadial.material.SetFloat("_AnchorX", 0.5f);
    goldRadial.material.SetFloat("_AnchorY", 0.5f);

    shieldButton.gameObject.SetActive(false);
    // The log button shows only once the user has at least one defensive attack report sequence.
    logButton.gameObject.SetActive(ClientManager.client.User.defensiveAttackReports.sequenceId>0);
  }
  
  void OnEnable() {
    // One handler serves all seven elements and tells them apart by reference. OnDisable must
    // remove the same set so repeated enables do not stack subscriptions. instaFillButton gets no
    // handler and is only shown or hidden.
    inputElement.inputAction+=HandleinputAction;
    editButton.inputAction+=HandleinputAction;
    logButton.inputAction+=HandleinputAction;
    repairButton.inputAction+=HandleinputAction;
    collectButton.inputAction+=HandleinputAction;
    shieldButton.inputAction+=HandleinputAction;
    levelButton.inputAction+=HandleinputAction;

    Messenger.addListener(GameMessageType.OnGoldMineUpgraded, OnGoldMineUpgraded);
  }

  void OnDisable() {
    inputElement.inputAction-=HandleinputAction;
    editButton.inputAction-=HandleinputAction;
    logButton.inputAction-=HandleinputAction;
    repairButton.inputAction-=HandleinputAction;
    collectButton.inputAction-=HandleinputAction;
    shieldButton.inputAction-=HandleinputAction;
    levelButton.inputAction-=HandleinputAction;

    Messenger.removeListener(GameMessageType.OnGoldMineUpgraded, OnGoldMineUpgraded);
  }

  private void OnGoldMineUpgraded() {
    Refresh();
  }

  private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
    // handle popup overlays showing
    if(WindowManager2.GetInstance().currentWindow!=null) {
      return;
    }
    // handle hint arrow
    if(GlobalAssetManager.GetInstance().hintArrow.IsActive(element)) {
      return;        
    }
    // Acts only on a release that counts as a click, so drags over the icon do nothing.
    if(action==InputElement.InputAction.RELEASE) {
      if(input.IsConsideredClick()) {
        if(element==inputElement) {
          ClickIcon();
        }
        else if(element==editButton) {
          GoToDefence();
        }
        else if(element==collectButton) {
          CollectGold();
        }
        else if(element==logButton) {
          OpenAttackReport();
        }
        else if(element==repairButton) {
          RepairDefence();
        }
        else if(element==shieldButton) {
          ShieldDefence();
        } 
        else if(element==levelButton) {
          OpenLevelInfo();
        } 
      }
    }
  }

  /// <summary>
  /// A defence that is not looted toggles the normal menu. A looted one toggles a menu with only
  /// repair and log, and shows the looted icon in place of the radial.
  /// </summary>
  private void ClickIcon() {
    if(!myDefence.IsLooted()) {
      OpenActiveState();
    }
    else if(myDefence.IsLooted()) {
      subMenu.gameObject.SetActive(!subMenu.activeSelf); 
      collectButton.gameObject.SetActive(false);
      editButton.gameObject.SetActive(false);
      shieldButton.gameObject.SetActive(false);
      repairButton.gameObject.SetActive(true);
      lootedIcon.gameObject.SetActive(true);
      goldRadial.gameObject.SetActive(false);
      instaFillButton.gameObject.SetActive(false);
      // Fake looted status points the hint at repair. Otherwise a pending isPromptLogs points it
      // at the log button and clears the flag, so the prompt shows only once.
      if(myDefence.IsFakeLootStatus()) {
        GlobalAssetManager.GetInstance().ShowHintArrow(repairButton, HintArrow.DELAY, repairButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-20,0,0), new Vector3(2,0,0), Vector3.one);  
      }
      else if(isPromptLogs) {
        GlobalAssetManager.GetInstance().ShowHintArrow(logButton, HintArrow.DELAY, logButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-20,0,0), new Vector3(2,0,0), Vector3.one);  
        isPromptLogs=false;
      }
      
    }
    else if(myDefence.status==UserDefenceDef.Status.UnderAttack) {
      WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
        title="OH NO!",
        message="Your defence is under attack!\n\nCheck back in a couple of minutes...",
        but1Text="OK",
        but1Colour=Color.white
      });
    }
    
  }

  /// <summary>
  /// OpenActiveState flips the sub menu, so forcing it to !isOn first leaves it equal to isOn. For
  /// example, Toggle(true) sets it hidden, and the flip then opens it with the "radial_open" sound.
  /// </summary>
  public void Toggle(bool isOn) {
    subMenu.gameObject.SetActive(!isOn);
    OpenActiveState();
  }

  private void OpenActiveState() {
    // Flips visibility first; the sound id and the scale tween below both read the new state.
    subMenu.gameObject.SetActive(!subMenu.activeSelf); 
    GlobalAssetManager.GetInstance().HideHintArrow();

    GlobalSoundManager.instance.PlayOneShotById("radial_"+(subMenu.activeSelf ? "open" : "close"));
    
    collectButton.gameObject.SetActive(true);
    editButton.gameObject.SetActive(ClientManager.client.isLoggedIn);
    shieldButton.gameObject.SetActive(false);
    repairButton.gameObject.SetActive(false);
    instaFillButton.gameObject.SetActive(false);
    
    
    goldRadial.gameObject.SetActive(true);
    lootedIcon.gameObject.SetActive(false);
    // The level button needs a village that is not empty, and the log button needs at least one
    // report.
    levelButton.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
    logButton.gameObject.SetActive(ClientManager.client.User.defensiveAttackReports.sequenceId>0);
    if(subMenu.activeSelf) {
      // Pops the opened menu in from 0.9 scale over 0.15 seconds.
      iTween.ScaleFrom(subMenu.gameObject, iTween.Hash("time", 0.15f, "scale", Vector3.one*0.9f, "easetype", iTween.EaseType.easeOutQuart));
    }
    if(subMenu.activeSelf) {
      // Hint priority: a queued mine-upgrade hint first, used up here; then anonymous players with
      // at most one completed mission are pointed at collect; then region "a" with no placeables
      // is pointed at edit.
      if(hintType==HintArrow.Type.UPGRADE_MINE) {
        GlobalAssetManager.GetInstance().ShowHintArrow(levelButton, HintArrow.DELAY, levelButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-12,0,0), new Vector3(2,0,0), Vector3.one);  
        hintType=HintArrow.Type.NONE;
      }
      else if(!ClientManager.client.isLoggedIn && ClientManager.client.userData.missions.missionsCompleted.Count<=1) {
        GlobalAssetManager.GetInstance().ShowHintArrow(collectButton, HintArrow.DELAY, collectButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-20,0,0), new Vector3(2,0,0), Vector3.one);  
      }
      else if(myDefence.regionId=="a" && myDefence.data.placeables.Count==0) {
        GlobalAssetManager.GetInstance().ShowHintArrow(editButton, HintArrow.DELAY, editButton.transform, HintArrow.Rotation.LEFT, new Vector3(12,0,0), new Vector3(2,0,0), Vector3.one);
      }
    }
  }

  public void QueueHint(HintArrow.Type hintType) {
    Debug.Log("QueueHint - hintType:"+hintType);
    this.hintType=hintType;
  }

  private void OpenLevelInfo() {
    GlobalAssetManager.GetInstance().HideHintArrow();
    WindowManager2.GetInstance().OpenWindowOverlay<MyDefenceInfoMenu>(new MyDefenceInfoMenuParams {
      defence=myDefence,
      hintType=this.hintType
    });
  }

  private void RepairDefence() {
    // Fake loot is repaired locally with no request and then points at the edit button. Real loot
    // sends a RepairMineRequest through a message overlay, which calls OnRepairDefenceComplete.
    var isFake=myDefence.IsFakeLootStatus();
    if(isFake) {
      myDefence.RepairFakeLoot();
      Refresh();
      GlobalAssetManager.GetInstance().ShowHintArrow(editButton, HintArrow.DELAY, editButton.transform, HintArrow.Rotation.LEFT, new Vector3(12,0,0), new Vector3(2,0,0), Vector3.one);
    }
    else {
      List<FreezerRequest> requests=new List<FreezerRequest>{
        new RepairMineRequest(myDefence.regionId)
      };
      WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams{
        message="Repairing",
        requests=requests,
        resolveFunc=OnRepairDefenceComplete
      });
    }
  }

  /// <summary>
  /// Repairs locally, redraws, records the repair with three tracking calls, then closes the sub
  /// menu. The success flag and message are not read.
  /// </summary>
  private void OnRepairDefenceComplete(JSONWrapper json, bool success, string message) {
    myDefence.Repair();
    Refresh();
    TrackingManager.Track("RepairMine");
    TrackingManager.TrackGAEvent("Map", "Repair Mine", "Region "+myDefence.regionId);
    TrackingManager.TrackUnity("RepairMine", new Dictionary<string, object> {
      {"region", myDefence.regionId}
    });
    HideSubMenuIfVis();
  }

  private void ShieldDefence() {
    WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
      message="Shields coming soon",
      but1Text="OK"
    });
  }

  public void HideSubMenuIfVis() {
    if(subMenu.activeSelf) {
      subMenu.gameObject.SetActive(false);  
    }
  }

  private void GoToDefence() {
    // Writes the shared static scene settings before loading "Game", so they are set when the load
    // starts. locationInfo is cleared and edit mode is set for the player's own defence.
    GameSceneSettings.locationInfo=null;
    GameSceneSettings.defence=myDefence;
    GameSceneSettings.mode=GameMode.EDIT;
    GameSceneSettings.editInfoMode=EditInfoMode.PLAYER;
    SceneLoader.GetInstance().LoadScene("Game");
  }

  private void CollectGold() {
    bool canCollect=false;
    // Collecting needs the defence not looted and some gold capacity left. Anonymous players also
    // get a quest check. If the first test fails, an empty village gets the build-headquarters
    // alert and any other case gets the out-of-storage alert.
    if(!myDefence.IsLooted() && ClientManager.client.userData.resources.gold.GetCapacityLeft()>0) {
      // not looted, can collect
      if(!ClientManager.client.isLoggedIn) {
        // is anon
        canCollect=true;
        Map.instance.PromptCheckQuests();
      }
      else {
        canCollect=true;
      }
    }
    else if(ClientManager.client.userData.village.IsEmpty()) {
      // cant collect, havent got village
      WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
        title="HOLD UP",
        message="You don't have anywhere to store your Gold yet! Build a Headquarters in your village.",
        but1Text="OK"
      });
    }
    else {
      // cant collect, have run out of storage...
      WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
        title="HOLD UP",
        message="You have run out of Gold storage. Upgrade your Headquarters or Gold Vault!",
        but1Text="OK"
      });
    }

    if(canCollect) {
      // The coroutine has no yield before it ends, so it runs fully inside StartCoroutine,
      // including its Refresh. The label is then set to "0" after Refresh wrote the current gold
      // amount.
      myDefence.ManuallyCollectGold();
      HideSubMenuIfVis();
      StartCoroutine(AnimateCollectingGold());  
      collectAmountLabel.text="0";
      collectAmountLabel.Commit();
    }
    
  }

  private void OpenAttackReport() {
    GlobalAssetManager.GetInstance().HideHintArrow();
    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<DefensiveAttackReportsMenu>(new DefensiveAttackReportsMenuParams {
      region=myDefence.regionId
    });
  }

  public void Init(UserDefenceDef myDefence) {
    this.myDefence=myDefence;
    // Sets current and target to the same value, so the radial starts at the right fill instead of
    // easing up from 0.
    currentRadialPercentage=targetRadialPercentage=myDefence.GetPercentGoldFull();
    Refresh();
  }

  public void Refresh() {
    if(isAnimatingCollection) {
      return;
    }
    if(!myDefence.IsLooted()) {
      targetRadialPercentage=myDefence.GetPercentGoldFull();
      lootedIcon.gameObject.SetActive(false);
      goldRadial.gameObject.SetActive(true);
      collectButton.gameObject.SetActive(true);
      repairButton.gameObject.SetActive(false);
      collectAmountLabel.text=myDefence.GetCurrentGold().ToString();
      collectAmountLabel.Commit();
      editButton.gameObject.SetActive(ClientManager.client.isLoggedIn);
      radialCol=GameColours.GOLD;
    }
    else {
      lootedIcon.gameObject.SetActive(true);
      goldRadial.gameObject.SetActive(false);
      collectButton.gameObject.SetActive(false);
      repairButton.gameObject.SetActive(true);
      // For region "a" with real loot, level below 2 and the tutorial flag unset, records the
      // tutorial flag as done in PlayerPrefs.
      if(myDefence.regionId=="a" && !myDefence.IsFakeLootStatus() && myDefence.level<2 && PlayerPrefs.GetInt("hasDoneTuto_M_R", 0)==0) {
        PlayerPrefs.SetInt("hasDoneTuto_M_R", 1);
      }
    }
    
    // Opens the looted alert only for logged-in users, on the change to real looted status. If the
    // defence is already looted at Init, the alert opens on that first Refresh, because isLooted
    // starts false.
    if(ClientManager.client.isLoggedIn && !isLooted && myDefence.IsLooted() && !myDefence.IsFakeLootStatus()) {
      WindowManager2.GetInstance().OpenWindowOverlay<MineLootedAlertMenu>(new MineLootedAlertMenuParams { defence=myDefence });
    }
    isLooted=myDefence.IsLooted();
    
    // Shows displayLevel rather than level.
    levelLabel.text=myDefence.displayLevel.ToString();
    levelLabel.Commit();
    
    if(myDefence.IsShielded()) {
      shieldedIcon.gameObject.SetActive(false);
      shieldLabel.text=string.Empty;
    }
    else {
      shieldedIcon.gameObject.SetActive(false);
      shieldLabel.text=string.Empty;
    }
    shieldLabel.Commit();
    
  }

  private IEnumerator ShowAttackedDialogue() {
    // The dialogue callback arms the log-button prompt, then shows the map hint if no windows are
    // open, or else calls PromptMerilasMine.
    DialogueManager.ShowDialogue("M_R", "OK", ScaleAlignment.CENTER, ()=> {
      isPromptLogs=true;
      if(WindowManager2.GetInstance().GetCurrentWindows().Count==0) {
        // there are no windows, so show hint
        Map.instance.ShowMyDefenceHint();
      }
      else {
        Map.instance.PromptMerilasMine();
      }
    });
    yield break;
  }

  private IEnumerator AnimateCollectingGold() {
    // The flag blocks Refresh from other callers until it is cleared before the final Refresh,
    // which again sets the target fill from the defence when it is not looted.
    isAnimatingCollection=true;
    
    float len=1;
    Vector3 startScale=goldRadial.gameObject.transform.localScale;
    targetRadialPercentage=0;
    goldRadial.material.SetFloat("_ClippingAngle", startAngleRad*2+currentRadialPercentage*maxAngle);
    goldRadial.gameObject.transform.localScale=startScale;
    
    isAnimatingCollection=false;
    Refresh();

    yield break;
  }

  private void Update() {
    // Moves the fill by the gap divided by deltaTime*2000 each frame. At deltaTime 0.016 the
    // divisor is 32, so each frame covers 1/32 of the remaining gap; at 0.033 it covers about
    // 1/66.
    currentRadialPercentage+=(targetRadialPercentage-currentRadialPercentage) / (Time.deltaTime*2000f);
    // The shader clips the radial at the fill fraction times 2*PI radians, and the colour comes
    // from radialCol, which Refresh sets.
    goldRadial.material.SetFloat("_ClippingAngle", startAngleRad*2+currentRadialPercentage*maxAngle);
    goldRadial.material.SetColor("_Color", radialCol);
  }
}
