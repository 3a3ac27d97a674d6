/*
 * Lists the troops in a target player's training camp with the gold to loot, and starts the raid
 * when the raid button is pressed. ProcessOpen stores the parameters and builds the list in
 * Refresh. RaidCamp sends the attack request through a TinyMessageMenu, and
 * HandleAttackUserVillageComplete either starts the camp raid at once or opens
 * UserRaidCampWaitingMenu to wait for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

/// <summary>
/// Filled by UserProfileMenu from the fetched village response.
/// </summary>
public class UserRaidCampMenuParams : Window2Params
{
    public string username;
    /// <summary>
    /// Its training camp is read in Refresh, so it must have one when this menu opens.
    /// </summary>
    public FreezerUserData3VillageDef village;
    /// <summary>
    /// Set to -1 when the server response had no gold field.
    /// </summary>
    public int gold;
}

public class UserRaidCampMenu : Window2
{
	public InputElement closeButton;
	public InputElement raidButton;
	public UICurrencyText goldToLoot;
	public tk2dTextMesh titleLabel;
	public GameObject itemContainer;
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	
	private UserRaidCampMenuParams param;
	/// <summary>
	/// Rows made by the last Refresh, kept so the next Refresh can destroy them first.
	/// </summary>
	private List<UserRaidCampTroopListItem> displayItemList = new List<UserRaidCampTroopListItem>();

    protected override void Enable()
    {
		closeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
		raidButton.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
		closeButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
		raidButton.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.CLICK) {
            if (element == closeButton) {
                CloseSelf();
            }
			else if (element == raidButton) {
				RaidCamp();
			}
        }
    }

    private void RaidCamp()
    {
        List<FreezerRequest> requests = new List<FreezerRequest>();
        // Sends the target's username with the local player's current level id.
        requests.Add(new AttackUserVillageRequest(param.username, Client.ClientManager.client.userData.resources.xpStatus.currentLevel.id));

        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
        {
            message = "Loading",
            requests = requests,
            resolveFunc = HandleAttackUserVillageComplete
        });
    }

    private void HandleAttackUserVillageComplete(JSONWrapper json, bool success, string message)
    {
        if (success) {
            // A missing isInstant field counts as false, which sends the flow to the waiting menu.
            bool isInstant = json.GetBool("isInstant", false);
            Debug.Log("---json:" + json);
            CampRaidReport report = new CampRaidReport();
            json.Get<CampRaidReport>("report", ref report);

            // An instant raid starts straight away against the codex raid-camp defence, using the
            // returned report.
            if (isInstant) {
                FreezerUserData3VillageDef village = new FreezerUserData3VillageDef();
                json.Get<FreezerUserData3VillageDef>("village", ref village);

                string raidStatus = json.GetString("raidStatus", string.Empty);
                GameSceneSettings.StartCampRaid(CodexVillage.instance.GetRaidCampDefence(), report);
            }
            else {
                // Otherwise the report id and defender are handed on so the waiting menu can poll
                // for the raid to begin.
                WindowManager2.GetInstance().OpenWindowOverlay<UserRaidCampWaitingMenu>(
                    new UserRaidCampWaitingMenuParams {
                        reportId = report.id,
                        username = report.defender
                    }
                );
            }
        }
        else {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                new AlertMenuParams {
                    title = "OOPS",
                    message = message,
                    but1Text = "OK"
                });
        }
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as UserRaidCampMenuParams;
        Refresh();

        OnOpenComplete();
        yield break;
    }

    private void Refresh()
    {
        titleLabel.text = param.username;
        titleLabel.Commit();

        goldToLoot.UpdateValue(param.gold);
		
		// Clears rows from any earlier Refresh so repeated calls do not stack duplicates.
		foreach (UserRaidCampTroopListItem item in displayItemList) {
			Destroy(item.gameObject);
		}
		displayItemList.Clear();
		
		float SPACING = 13.0f;
        float startX = 0;
        float currentY = 0;
		// The container and, below, every row's children take the scroll area's layer so the rows
		// draw and clip with it.
		itemContainer.layer = GetScrollingLayer();

        List<UnitIndDef> troops = param.village.GetTrainingCamp().GetTroops();

        // Sorts by ascending level, in place on the list that GetTroops returned.
        troops.Sort(delegate(UnitIndDef unit1, UnitIndDef unit2) { return unit1.level.CompareTo(unit2.level); });

        foreach (UnitIndDef unit in troops) {
			GameObject obj = Instantiate(itemPrefab) as GameObject;
			obj.transform.parent = itemContainer.transform;
			obj.transform.localPosition = new Vector3(startX, currentY, 0.0f);
			obj.transform.localScale = Vector3.one;
			
			UserRaidCampTroopListItem item = obj.GetComponent<UserRaidCampTroopListItem>();
            item.Init(unit);
            // Rows step down 13 units each: three troops sit at y 0, -13 and -26, leaving currentY
            // at -39.
            currentY -= SPACING;
			
			foreach (Transform t in (obj.GetComponentsInChildren<Transform>(true))) {
				t.gameObject.layer = itemContainer.layer;
			}
			
			displayItemList.Add(item);
        }

        // The final negative currentY gives the scroll area the content's total height.
        scrollArea.PostPopulateY(currentY);
    }
}
