/*
 * Shows the signed-in user's name, level and rank title, an XP bar with progress inside the
 * current level, and guardian status, plus a button that opens the full-registration menu. Init
 * fills the parts that stay fixed and creates the rank icon, while RefreshDisplay recomputes the
 * XP and guardian fields each time it is called. Button click handlers are attached in OnEnable
 * and detached in OnDisable.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System;
using UnityEngine;

public class MyProfileInfoPanel : TabPanel
{
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel;
    public tk2dTextMesh lorianAllyLabel;
    public InputElement completeButton;
    public InputElement allyButton;
    public GameObject attackRank2Prefab;
    public Transform attackRankHolder;
    public GeekSprite xpBar;
    public tk2dTextMesh xpAmountLabel;

    AttackRank2Icon attackRank2Icon;

    void OnEnable()
    {
        completeButton.inputAction += HandleinputAction;
        allyButton.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        completeButton.inputAction -= HandleinputAction;
        allyButton.inputAction -= HandleinputAction;
    }

    void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.CLICK)
        {
            if (element == completeButton)
            {
                WindowManager2.GetInstance().OpenWindow<RegisterFullMenu>();
            }
            else if (element == allyButton)
            {
                WindowManager2.GetInstance().OpenWindow<LorianAllyMenu>();
            }
        }
    }

    public override void RefreshDisplay()
    {
        XPStatus xpStatus = ClientManager.client.userData.resources.xpStatus;
        // The bar's full width is 250 units scaled by the level progress fraction. For example, a
        // percent of 0.4 gives a width of 100.
        xpBar.config.scaleX = 250f * xpStatus.percent;
        xpBar.RegenerateMesh();

        // Shows XP earned within the current level against that level's span. For example, xp 1500
        // with a current level at 1000 and the next at 2000 reads "500/1000".
        xpAmountLabel.text = string.Concat(xpStatus.xp - xpStatus.currentLevel.xp, "/", xpStatus.nextLevel.xp - xpStatus.currentLevel.xp);
        xpAmountLabel.Commit();

        // The registration button is visible only to accounts that are not full accounts.
        completeButton.gameObject.SetActive(!ClientManager.client.isFullAccount);



        // The label and button are reset first. A lifetime guardian takes precedence over a timed
        // one, and if neither applies the label stays empty.
        lorianAllyLabel.text = string.Empty;
        allyButton.gameObject.SetActive(false);

        if (ClientManager.client.userData.stats.lorianAllyDef.IsLifetime())
        {
            lorianAllyLabel.text = "Lifetime Guardian";
            allyButton.gameObject.SetActive(false);
        }
        else if (ClientManager.client.userData.stats.lorianAllyDef.IsActive())
        {
            // A timed guardian shows its remaining time, formatted by FormatTimeLeft.
            lorianAllyLabel.text = "Guardian: " + ClientManager.client.userData.stats.lorianAllyDef.timeLeft.FormatTimeLeft();
        }

        lorianAllyLabel.Commit();
    }

    public override void Init(Window2 parentWindow)
    {
        base.Init(parentWindow);

        // When no user is logged in, only the base initialisation runs, and the name, level text
        // and rank icon are left unset.
        if (!ClientManager.client.isLoggedIn)
            return;

        titleLabel.text = ClientManager.client.User.username;
        titleLabel.Commit();

        // The rank title comes from the codex entry for the current level id.
        XPLevelDef xpDef = CodexGeneral.instance.GetXPRankLevel(ClientManager.client.userData.resources.xpStatus.currentLevel.id);

        descriptionLabel.text = "Level " + ClientManager.client.userData.resources.xpStatus.currentLevel.id + " - " + xpDef.attackRank.title;
        descriptionLabel.Commit();

        // The icon is cloned from the prefab and reparented under the holder. Its local position,
        // rotation and scale are then reset so it sits exactly at the holder's origin.
        attackRank2Icon = ((GameObject)Instantiate(attackRank2Prefab, attackRank2Prefab.transform.position, Quaternion.identity)).GetComponent<AttackRank2Icon>();
        attackRank2Icon.gameObject.transform.parent = attackRankHolder;
        attackRank2Icon.gameObject.transform.localPosition = Vector3.zero;
        attackRank2Icon.gameObject.transform.localRotation = Quaternion.identity;
        attackRank2Icon.gameObject.transform.localScale = Vector3.one;

        attackRank2Icon.Init(AttackRank2Icon.Type.FULL, ClientManager.client.userData.resources.xpStatus.currentLevel.id);

    }
}
