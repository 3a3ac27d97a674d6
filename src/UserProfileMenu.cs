/*
 * Shows another player's profile (name, alliance, trophies, army rating, attack rank and 3D hero)
 * and offers actions on that player: viewing mine defences in two regions, raiding their village,
 * or reporting them. ProcessOpen fills the labels from the passed parameters and parks the shared
 * hero model under this window. Each action either sets param.closeFunc and closes the window, so
 * the follow-up runs after close, or opens an overlay. While an overlay is up the hero is moved to
 * a hidden layer and moved back when the overlay closes. LoadVillage and
 * HandleFetchVillageComplete form a chain of client and server checks that ends in
 * UserRaidCampMenu.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Client;
using Client.Data;
using Client.Data.Codex;

public class UserProfileMenu : Window2 
{
	/// <summary>
	/// ProcessOpen compares only against REPORT, which hides the trophy and army-rating widgets;
	/// any other value shows them.
	/// </summary>
	public enum Source {
		DEFAULT,
		CHAT,
		REPORT
	}
	
	public InputElement closeButton;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh allianceLabel;
    public GameObject trophiesIcon;
    public tk2dTextMesh trophiesLabel;
    public GameObject armyRatingIcon;
    public tk2dTextMesh armyRatingLabel;	
	public Transform heroHolder;
	public InputElement viewMineButton;
    public InputElement viewMine2Button;
    public InputElement raidVillageButton;
    public InputElement reportButton;

    public HeroStatSlotsHorizontal heroStats;
	
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	
	public Light heroLight;

	/// <summary>
	/// Created from attackRankPrefab in ProcessOpen and parented to attackRankHolder.
	/// </summary>
	private AttackRank2Icon attackRankIcon;
	
	private UserProfileMenuParams param;
	/// <summary>
	/// Stays null when LoadHero returns early (no weapon), which turns ShowHero, HideHero and the
	/// hero cleanup in ProcessClose into no-ops.
	/// </summary>
	private Hero3 hero;

    public HeroStatSlotsHorizontal heroSlots;

    /// <summary>
    /// Every subscription here has a matching removal in Disable; keep the two lists in step so no
    /// handler is left attached after the window is disabled.
    /// </summary>
    protected override void Enable()
    {
		closeButton.inputAction += HandleinputAction;
		viewMineButton.inputAction += HandleinputAction;
        viewMine2Button.inputAction += HandleinputAction;
        raidVillageButton.inputAction += HandleinputAction;
        reportButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
		closeButton.inputAction -= HandleinputAction;
		viewMineButton.inputAction -= HandleinputAction;
        viewMine2Button.inputAction -= HandleinputAction;
        raidVillageButton.inputAction -= HandleinputAction;
        reportButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Only CLICK actions are acted on, and only for the buttons compared below.
    /// </summary>
    private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == viewMineButton) {
				// The defence load runs from closeFunc after this window has closed, not right
				// away.
				param.closeFunc = () => { LoadDefence("a"); };
                CloseSelf();
            } else if (element == viewMine2Button) {
				param.closeFunc = () => { LoadDefence("b"); };
                CloseSelf();
            } else if (element == raidVillageButton) {
                // Raiding does not close the window; LoadVillage decides between a confirmation, a
                // fetch or an error overlay.
                LoadVillage(false);
            } else if (element == reportButton) {
                ReportUser();
            }
        }
	}

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as UserProfileMenuParams;
        // Overwrites the hero's level with the level derived from the profile's XP before LoadHero
        // reads heroInstanceDef.
        param.userProfile.heroInstanceDef.level = CodexGeneral.instance.GetXPStatus(param.userProfile.xp).currentLevel;
        titleLabel.text = param.userProfile.username;
        titleLabel.Commit();
		allianceLabel.text = param.userProfile.alliance;
		allianceLabel.Commit();

        if (param.source == Source.REPORT) {
            trophiesIcon.SetActive(false);
            trophiesLabel.gameObject.SetActive(false);
            armyRatingIcon.SetActive(false);
            armyRatingLabel.gameObject.SetActive(false);
        } else {
            trophiesLabel.text = param.userProfile.trophies.ToString();
            trophiesLabel.Commit();
            armyRatingLabel.text = param.userProfile.armyRank.ToString();
            armyRatingLabel.Commit();
        }

        // A fresh icon is made on each open and then re-based under attackRankHolder with an
        // identity local transform.
        attackRankIcon = (Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject).GetComponent<AttackRank2Icon>();
		attackRankIcon.gameObject.transform.parent = attackRankHolder;
		attackRankIcon.gameObject.transform.localPosition = Vector3.zero;
		attackRankIcon.gameObject.transform.localRotation = Quaternion.identity;
		attackRankIcon.gameObject.transform.localScale = Vector3.one;
		// A negative userLevel means none was supplied, so the level id is derived from XP
		// instead; for example -1 falls back to GetXPStatus(xp).currentLevel.id.
		attackRankIcon.Init(param.userProfile.userLevel >= 0 ? param.userProfile.userLevel : CodexGeneral.instance.GetXPStatus(param.userProfile.xp).currentLevel.id);

		LoadHero(param.userProfile.heroInstanceDef);

		// On the local player's own profile every action button is hidden.
		if (param.userProfile.username == Client.ClientManager.client.Username) {
			viewMineButton.gameObject.SetActive(false);
            viewMine2Button.gameObject.SetActive(false);
            raidVillageButton.gameObject.SetActive(false);
            reportButton.gameObject.SetActive(false);
		} else {
            tk2dTextMesh txtLabel = viewMineButton.GetComponentInChildren<tk2dTextMesh>();
            // Button captions come from the region names, upper-cased, with " MINE" added.
            txtLabel.text = CodexWorld.instance.GetRegion("a").name.ToUpper() + " MINE";
			txtLabel.Commit();

            tk2dTextMesh txtLabel2 = viewMine2Button.GetComponentInChildren<tk2dTextMesh>();
            txtLabel2.text = CodexWorld.instance.GetRegion("b").name.ToUpper() + " MINE";
            txtLabel2.Commit();
            viewMine2Button.gameObject.SetActive(true);
        }
		
        OnOpenComplete();
        yield break;
    }

    private void ReportUser()
    {
        List<FreezerRequest> requests = new List<FreezerRequest>();
        requests.Add(new ReportUserRequest(param.userProfile.username));
        // The hero is hidden while the overlay is shown and comes back in HandleReportComplete.
        HideHero();
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(
            new TinyMessageMenuParams
            {
                message = "Reporting",
                requests = requests,
                successMessage = "Reported!",
                resolveFunc = HandleReportComplete
            });
    }

    /// <summary>
    /// Both outcomes end in ShowHero: at once on success, or when the error alert closes on
    /// failure.
    /// </summary>
    private void HandleReportComplete(JSONWrapper json, bool success, string message)
    {
        if (success) {
            ShowHero();
        } else {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = "OOPS",
                    message = message,
                    but1Text = "OK",
                    closeFunc = () =>
                    {
                        ShowHero();
                    }
                });
        }
    }

    /// <summary>
    /// isIgnoreShield is true only when the player confirms in the shield warning, which skips that
    /// check on the second pass.
    /// </summary>
    private void LoadVillage(bool isIgnoreShield)
    {
        // First gate: if the local village is shielded, ask for confirmation, because a raid drops
        // the shield.
        if (!isIgnoreShield && Client.ClientManager.client.userData.stats.IsVillageShielded()) {
            HideHero();
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = "HOLD UP",
                    message = "Raiding another player’s village will drop your village shield.  Are you Sure?",
                    but1Text = "YES",
                    but1Func = () =>
                    {
                        // Re-enters with the shield check skipped, so the troop-count branch below
                        // runs next.
                        LoadVillage(true);
                    },
                    but2Text = "NO",
                    but2Colour = Color.white,
                    closeFunc = () =>
                    {
                        ShowHero();
                    }
                });
        }
        else if (Client.ClientManager.client.userData.village.GetTrainingCamp() != null && Client.ClientManager.client.userData.village.GetTrainingCamp().GetTroops().Count >= CodexVillage.instance.GetRaidCampLimit()) {
            List<FreezerRequest> requests = new List<FreezerRequest>();
            requests.Add(new Client.FetchUserVillageRequest(param.userProfile.username));
            HideHero();
            WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(
                new TinyMessageMenuParams
                {
                    message = "Loading",
                    requests = requests,
                    resolveFunc = HandleFetchVillageComplete
                });
        } else {
            HideHero();
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = "OOPS",
                    message = "You need at least " + CodexVillage.instance.GetRaidCampLimit() + " troops to raid another players village",
                    but1Text = "OK",
                    closeFunc = () =>
                    {
                        ShowHero();
                    }
                });
        }
    }

    /// <summary>
    /// Checks the fetched target in order: shield, then raid lock, then the target's own troop
    /// count; only when all pass does this window close and open UserRaidCampMenu.
    /// </summary>
    private void HandleFetchVillageComplete(JSONWrapper json, bool success, string message)
    {
        if (success) {
            // A missing isShielded field counts as not shielded.
            bool isShielded = json.GetBool("isShielded", false);

            if (!isShielded) {
                FreezerUserData3VillageDef village = new FreezerUserData3VillageDef();
                json.Get<FreezerUserData3VillageDef>("village", ref village);

                string raidStatus = json.GetString("raidStatus", string.Empty);
                MongoDate raidLockUntil = new MongoDate();
                json.Get<MongoDate>("raidLockUntil", ref raidLockUntil);
                // Raidable when the status is "open" or the lock ended more than 60 seconds ago by
                // server-adjusted time; with now=1000 and raidLockUntil=930 the gap is 70 and
                // passes, while raidLockUntil=950 gives 50 and shows the "already under attack"
                // alert.
                if (raidStatus == "open" || Client.ClientManager.client.serverAdjustedUTC.sec - raidLockUntil.sec > 60) {
                    if (village.GetTrainingCamp() != null && village.GetTrainingCamp().GetTroops().Count >= CodexVillage.instance.GetRaidCampLimit()) {
                        // A missing gold field gives -1, which is passed on unchanged to
                        // UserRaidCampMenu.
                        int gold = json.GetInt("gold", -1);
                        // The closure captures village and gold so the raid menu opens with them
                        // only after this window has closed.
                        param.closeFunc = () => { 
                            WindowManager2.GetInstance().OpenWindowOverlay<UserRaidCampMenu>(new UserRaidCampMenuParams { username = param.userProfile.username, village = village, gold = gold }); 
                        };
                        CloseSelf();
                    }
                    else {
                        HideHero();
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                            new AlertMenuParams {
                                title = "OOPS",
                                message = "You can't raid a village with less than " + CodexVillage.instance.GetRaidCampLimit() + " troops",
                                but1Text = "OK",
                                closeFunc = () =>
                                {
                                    ShowHero();
                                }
                            });
                    }
                } else {
                    HideHero();
                    WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                        new AlertMenuParams {
                            title = "OOPS",
                            message = "This village is already under attack!",
                            but1Text = "OK",
                            closeFunc = () =>
                            {
                                ShowHero();
                            }
                        });
                }
            } else {
                HideHero();
                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                    new AlertMenuParams {
                        title = "OOPS",
                        message = "You can not attack this village as it is protected by a shield",
                        but1Text = "OK",
                        closeFunc = () =>
                        {
                            ShowHero();
                        }
                    });
            }
        } else {
            HideHero();
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = "OOPS",
                    message = message,
                    but1Text = "OK",
                    closeFunc = () =>
                    {
                        ShowHero();
                    }
                });
        }
    }

    /// <summary>
    /// Unlike the other flows, this neither hides nor shows the hero around its overlays.
    /// </summary>
    private void LoadDefence(string regionId)
    {
        RegionInfo region = CodexWorld.instance.GetRegion(regionId);
        // When the local player fails the region's requirements, only region "b" gets an alert;
        // any other region does nothing.
        if (Requirement.HasRequirements(Client.ClientManager.client.userData, region.requirements)) {
            List<FreezerRequest> requests = new List<FreezerRequest>();
            requests.Add(new FetchDefenceRequest(param.userProfile.username, regionId));

            WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(
                new TinyMessageMenuParams {
                    message = "Loading",
                    requests = requests,
                    resolveFunc = HandleFetchComplete
                });
        } else if (regionId == "b") {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = region.name,
                    message = "Oops, you need to unlock the Threkheld region before you can view Threkheld mines.",
                    but1Text = "OK",
                    but1Colour = Color.white
                });
        }
    }

    /// <summary>
    /// On success, switches to the Game scene in edit mode showing the fetched defence.
    /// </summary>
    private void HandleFetchComplete(JSONWrapper json, bool success, string message)
    {
        if (success) {
            UserDefenceDef defence = new UserDefenceDef();
            json.Get<UserDefenceDef>("defence", ref defence);

            // Reset clears settings from any earlier session before the fields below are set.
            GameSceneSettings.Reset();
            GameSceneSettings.mode = GameMode.EDIT;
            GameSceneSettings.defence = defence;
            GameSceneSettings.defenceUserId = param.userProfile.username;
            // Players outside the local alliance get CHALLENGE mode; alliance members get NONE.
            GameSceneSettings.editInfoMode = Client.ClientManager.client.userData.alliance.GetMemberByName(param.userProfile.username) == null ? EditInfoMode.CHALLENGE : EditInfoMode.NONE;
            SceneLoader.GetInstance().LoadScene("Game");
        } else {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = "OOPS",
                    message = message,
                    but1Text = "OK"
                });
        }
    }

    /// <summary>
    /// The hero is a single model held by GlobalAssetManager; its parent transform is moved under
    /// heroHolder and both levels get an identity local transform so it sits at the holder's
    /// origin.
    /// </summary>
    private void LoadHero(HeroInstanceDef heroInstanceDef)
    {
		// A negative weapon item id means no hero is shown, and hero stays unassigned.
		if (heroInstanceDef.weapon.itemId < 0) {
			return;
		}

        hero = GlobalAssetManager.GetInstance().hero;
        hero.transform.parent.parent = heroHolder;
        hero.transform.parent.transform.localPosition = Vector3.zero;
        hero.transform.parent.transform.localRotation = Quaternion.identity;
        hero.transform.parent.transform.localScale = Vector3.one;
        hero.transform.transform.localPosition = Vector3.zero;
        hero.transform.transform.localRotation = Quaternion.identity;
        hero.transform.transform.localScale = Vector3.one;
        hero.InitUserProfile(heroInstanceDef);

        // The horizontal stat slots bind to the same hero in view-only mode.
        heroSlots.Init(hero, HeroStatIcon.Mode.VIEW);
    }
	
	/// <summary>
	/// Moves the hero and all its children, inactive ones included, back onto this window's layer,
	/// the one heroLight lights.
	/// </summary>
	private void ShowHero()
	{
		if (hero == null) {
			return;
		}

		foreach (Transform t in hero.transform.parent.GetComponentsInChildren<Transform>(true)) {
			t.gameObject.layer = this.gameObject.layer;
		}
	}

	/// <summary>
	/// Hides by moving the whole hero hierarchy to the layer named "Hidden" rather than
	/// deactivating it.
	/// </summary>
	private void HideHero()
	{
		if (hero == null) {
			return;
		}

		int hiddenLayer = LayerMask.NameToLayer("Hidden");
		
		foreach (Transform t in hero.transform.parent.GetComponentsInChildren<Transform>(true)) {
			t.gameObject.layer = hiddenLayer;
		}
	}

    public override void ShowWindow()
    {
        base.ShowWindow();
		// Lights only this window's layer; for a window on layer 8 the mask is 1 << 8 = 256, so
		// the hero is unlit once moved to the hidden layer.
		heroLight.cullingMask = 1 << this.gameObject.layer;		
    }

    /// <summary>
    /// Hands the shared hero back by re-parenting it to the parent of this window's root, then
    /// hides it before the base close runs.
    /// </summary>
    protected override IEnumerator ProcessClose()
    {
		if (hero != null) {
			hero.transform.parent.parent = transform.root.parent;
			hero.transform.parent.localScale = Vector3.one;			
			HideHero();
		}
		return base.ProcessClose();
    }
}
