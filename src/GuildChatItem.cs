/*
 * Shows one chat feed entry (sender name, message body and time) and lets later messages be
 * appended to the same entry. Init fills the labels and adds an attack rank icon when rank is 0 or
 * above; a negative rank gets a grey body and no icon. It then pads the time label with newlines
 * so its line count follows the body's height. AddText appends a message and timestamp, padding
 * the time label by however many lines the body grew. Clicking the item opens member info for the
 * displayed name; both methods read myHeight.
 */
using UnityEngine;
using Client;
using Client.Data;

public class GuildChatItem : MonoBehaviour {
    public InputElement inputElement;
    public GeekSprite mainIcon;
    public GameObject attackRankPrefab;
    public Transform attackRankHolder;
    public tk2dTextMesh nameLabel;
    public tk2dTextMesh bodyLabel;
    public tk2dTextMesh timeLabel;
    public ChatFeedItem chatFeedItem;
    float startingHeight;

    /// <summary>
    /// Height of the body label's rendered mesh, set by UpdateHeight; Init and AddText turn it into
    /// line counts with the same offset and step.
    /// </summary>
    public float myHeight {private set; get;}

    void OnEnable()
    {
        inputElement.inputAction +=  HandleinputAction;
    }
    void OnDisable()
    {
        inputElement.inputAction -=  HandleinputAction;
    }

    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        // Member info is opened only for a CLICK that IsConsideredClick and comes from this item's
        // own input element, looked up by the name shown.
        if(action == InputElement.InputAction.CLICK && input.IsConsideredClick() && element == inputElement)
        {
            ClientManager.client.userData.alliance.OpenMemberInfo(nameLabel.text);
        }
    }

    public void Init(ChatFeedItem chatFeedItem)
    {
        this.chatFeedItem = chatFeedItem;

        nameLabel.text = chatFeedItem.user;
        nameLabel.Commit();
        bodyLabel.text = chatFeedItem.message;
        if(chatFeedItem.rank < 0)   bodyLabel.color = Color.gray;

        bodyLabel.Commit();
        timeLabel.text = chatFeedItem.dateAdded.GetLocalTime();
        timeLabel.Commit();

        mainIcon.gameObject.SetActive(false);

        if(chatFeedItem.rank >= 0){
            AttackRank2Icon icon = ((GameObject)Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity)).GetComponent<AttackRank2Icon>();
            icon.gameObject.transform.parent = attackRankHolder;
            icon.gameObject.transform.localPosition = Vector3.zero;
            icon.gameObject.transform.localRotation = Quaternion.identity;
            icon.gameObject.transform.localScale = Vector3.one;
            icon.Init(AttackRank2Icon.Type.SHORT, chatFeedItem.rank, 20);

            // Every child of the new icon, inactive ones included, is moved to this item's layer
            // so it renders with the rest of the item.
            Transform[] allTransforms = icon.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in allTransforms){
                t.gameObject.layer = gameObject.layer;
            }
        }

        //Hack - Precreates all lines
        UpdateHeight();
        // Example: a body height of 12.4 gives (12.4 - 3.6) / 4.4 = 2, rounded to 2, plus 1 = 3
        // newlines added to the time label.
        int startLines = Mathf.RoundToInt((myHeight - 3.6f) / 4.4f) + 1;
        for(int i=0;i < startLines;i++)
        {
            timeLabel.text += "\n";
        }
    }

    public void AddText(ChatFeedItem chatFeedItem)
    {
        // Line count is taken before appending so the difference below is only the growth; this
        // uses floor where Init uses round.
        int lines = (Mathf.FloorToInt((myHeight - 3.6f) / 4.4f)) + 1;
        bodyLabel.text += "\n"+chatFeedItem.message;
        bodyLabel.Commit();

        UpdateHeight();

        int newLines = (Mathf.FloorToInt((myHeight - 3.6f) / 4.4f)) + 1;
        timeLabel.text += chatFeedItem.dateAdded.GetLocalTime();
        // The timestamp is appended first, then only the added lines are padded: growing from 3 to
        // 5 lines adds 2 newlines.
        for(int i=0;i < newLines - lines;i++)
        {
            timeLabel.text += "\n";
        }
        timeLabel.Commit();
    }

    void UpdateHeight()
    {
        // Reads the shared mesh bounds, so it is called after Commit has rebuilt the body label's
        // mesh.
        myHeight = bodyLabel.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
    }
}
