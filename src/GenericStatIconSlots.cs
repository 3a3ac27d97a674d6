/*
 * Lays out one GenericStatIcon per stat in a horizontal row and opens the stat info overlay when
 * any of them is pressed. Draw replaces all previous icons on each Init and subscribes this
 * component's handler on every new icon's input element. The handler then finds the pressed icon
 * by matching that element.
 */
using UnityEngine;
using Client.Data.Codex;
using System.Collections.Generic;

public class GenericStatIconSlots : MonoBehaviour 
{
    public tk2dTextMesh titleLabel;

    public Transform iconStartLocation;

    public GameObject iconPrefab;

    private List<GenericStat> statList = new List<GenericStat>();

    private List<GenericStatIcon> statIconList = new List<GenericStatIcon>();
    
    public void Init(List<GenericStat> statList)
    {
        this.statList = statList;

        Draw();
    }

    private void Draw()
    {
        foreach (GenericStatIcon icon in statIconList)
        {
            Destroy(icon.gameObject);
        }
        statIconList.Clear();

        Vector3 curLoc = iconStartLocation.localPosition;


        // Every stat is drawn with no validity check, each placed 15 units to the right of the
        // previous one.
        for(int i = 0; i<statList.Count; i++)
        {
            GameObject iconGO = GameObject.Instantiate(iconPrefab) as GameObject;
            iconGO.transform.parent = this.transform;
            iconGO.transform.localPosition = curLoc;
            iconGO.transform.localScale = Vector3.one;
            curLoc.x += 15f;
            GenericStatIcon icon = iconGO.GetComponent<GenericStatIcon>();


            icon.inputElement.inputAction += HandleinputAction;
            icon.Init(statList[i]);

            Transform[] transforms = iconGO.GetComponentsInChildren<Transform>(true);
            for (int j = 0; j < transforms.Length; j++)
            {
                transforms[j].gameObject.layer = gameObject.layer;
            }


            statIconList.Add(icon);

        }

    }

    /// <summary>
    /// All camera inputs are cancelled for every action, not only DOWN; the overlay opens only when
    /// the pressed icon holds a non-null stat.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        GlobalCameraInputHandler.CancelAllInputs();
        if (action == InputElement.InputAction.DOWN)
        {

            GenericStatIcon stat = statIconList.Find(obj => obj.inputElement == element);
            if (stat.stat != null)
            {
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<GenericStatInfoMenu>(new GenericStatInfoMenuParams
                {
                    stat = stat.stat,
                });
            }
        }
    }


}
