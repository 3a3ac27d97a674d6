/*
 * Map marker for another player's defence. Init stores the username, alliance and defence, fills
 * the level and name labels, and after the given delay moves the marker to the Default layer and
 * scales it in. Clicking it while no window is open opens an overlay with the stored values.
 */
using Client;
using Client.Data;
using System.Collections;
using UnityEngine;

public class PlayerMapIcon : MonoBehaviour
{
    public InputElement inputElement;
    public tk2dTextMesh levelLabel;
    public tk2dTextMesh nameLabel;
    public GeekSprite nameBG;
    public string username { get; private set; }
    public string alliance { get; private set; }
    public UserDefenceDef defence { get; private set; }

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
        // Clicks are ignored while any window is open.
        if (WindowManager2.GetInstance().currentWindow != null)
            return;

        if (action == InputElement.InputAction.CLICK && input.IsConsideredClick())
        {
            if (element == inputElement)
            {
                PlayUserDefence(defence, username, alliance);
            }
        }
    }

    void PlayUserDefence(UserDefenceDef defence, string username, string alliance)
    {
        WindowManager2.GetInstance().OpenWindowOverlay<MapUserDefenceInfoMenu>(new MapUserDefenceInfoMenuParams
        {
            defence = defence,
            user = username,
            alliance = alliance,
        });
    }

    public void Init(string username, float delay, UserDefenceDef defence, string alliance)
    {
        this.username = username;
        this.alliance = alliance;
        this.defence = defence;

        levelLabel.text = defence.displayLevel.ToString();
        levelLabel.Commit();

        nameLabel.text = username;
        nameLabel.Commit();

        // The name background widens by 4 units per character from a base of 20. For example, a
        // three-letter name gives 32.
        nameBG.config.scaleX = 20 + username.Length * 4;
        nameBG.RegenerateMesh();

        // The delay lets several markers pop in one after another.
        StartCoroutine(Pop(delay));
    }

    IEnumerator Pop(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Until this runs, the marker and its children keep their previous layers. Passing true
        // also moves inactive children to Default.
        int layer = LayerMask.NameToLayer("Default");
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform trans in transforms)
        {
            trans.gameObject.layer = layer;
        }

        iTween.ScaleFrom(gameObject, iTween.Hash("time", 0.15f, "scale", Vector3.one * 0.9f, "easetype", iTween.EaseType.easeOutQuart));
    }
}
