/*
 * A clickable row in an alliance join list. Init stores one AllianceSelectJoinPreview and Refresh
 * paints it: the three background pieces get a stripe colour from the item's num, the name and
 * description are set, and the leader label is placed just right of the rendered name. While the
 * row is enabled in both senses (the component is active and isEnabled is true), a release that
 * counts as a click asks WindowManager2 to load that alliance's info by name.
 */
using UnityEngine;



using Client;

using Client.Data;

using Client.Data.Codex;



public class AllianceSelectJoinPreviewItem : MonoBehaviour {



    public InputElement inputElement;



    public GameObject attackRankPrefab;

    public Transform attackRankHolder;



    public tk2dTextMesh rankLabel;

    public tk2dTextMesh nameLabel;

    public tk2dTextMesh leaderLabel;

    public tk2dTextMesh descriptionLabel;

    public tk2dTextMesh ratingLabel;



    public Client.Data.AllianceSelectJoinPreview listItem;



    public GeekSprite bgLeft, bgMid, bgRight;



    /// <summary>
    /// When false, HandleinputAction returns at once, so not even the GUI camera inputs are
    /// cancelled.
    /// </summary>
    public bool isEnabled = true;



    void OnEnable() {

        // Subscribed and unsubscribed in the enable/disable pair, so an inactive row receives no
        // input events.
        inputElement.inputAction += HandleinputAction;

    }



    void OnDisable() {

        inputElement.inputAction -= HandleinputAction;

    }



    public void SetEnabled(bool isEnabled) {

        this.isEnabled = isEnabled;

    }



    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {

        if(!isEnabled) return;

        // This runs before the action is checked, so every event reaching an enabled row cancels
        // GUI camera inputs, not only clicks.
        GlobalCameraInputHandler.CancelGUICameraInputs();



        // Only a release that the input counts as a click opens the alliance view; presses and
        // other actions stop here.
        if(action == InputElement.InputAction.UP && input.IsConsideredClick()) {

            if(element == inputElement) {

                WindowManager2.GetInstance().LoadAllianceInfoByName(listItem.name);

            }

        }

    }



    /// <summary>
    /// Refresh reads listItem, so the item must be stored before it runs.
    /// </summary>
    public void Init(Client.Data.AllianceSelectJoinPreview listItem) {

        this.listItem = listItem;



        Refresh();

    }



    public void Refresh() {

        // Even num gives ENTRY_1 and odd gives ENTRY_2, so num 3 gives ENTRY_2. All three pieces
        // use the same choice, and RegenerateMesh makes each colour change show.
        bgLeft.config.color = listItem.num % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;

        bgLeft.RegenerateMesh();



        bgMid.config.color = listItem.num % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;

        bgMid.RegenerateMesh();



        bgRight.config.color = listItem.num % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;

        bgRight.RegenerateMesh();



        nameLabel.text = listItem.name;

        nameLabel.Commit();



        Vector3 pos = nameLabel.transform.localPosition;

        // The offset is the right edge of the name's mesh plus 2. For example, a name at x 10 with
        // bounds.max.x 40 puts the leader label at x 52, and the label keeps its own y.
        pos.x += nameLabel.transform.GetComponent<MeshFilter>().sharedMesh.bounds.max.x + 2;

        pos.y = leaderLabel.transform.localPosition.y;

        leaderLabel.transform.localPosition = pos;

        leaderLabel.text = "Leader: " + listItem.leader;

        leaderLabel.Commit();



        descriptionLabel.text = listItem.description;

        descriptionLabel.Commit();

    }

}
