/*
 * Builds a vertical column of GenericStatIcon instances for a stat list. It can also show
 * next-level stats, each compared against the current stat of the same type. Each Init or Refresh
 * call destroys the previous icons and rebuilds them from the stored lists, so the current mode
 * and the lists decide what is drawn.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;

public class GenericStatIconList : MonoBehaviour
{
    public tk2dTextMesh titleLabel;

    public Transform iconStartLocation;

    public GameObject iconPrefab;
    
    private List<GenericStat> statList = new List<GenericStat>();
    private List<GenericStat> nextLevelStatList = new List<GenericStat>();
    private List<GenericStatIcon> statIconList = new List<GenericStatIcon>();
    
    private bool isShowNextLevel;

    public void Init(List<GenericStat> statList, List<GenericStat> nextLevelStatList)
    {
        Init(statList, nextLevelStatList, new List<BoostDef>() );

    }

    /// <summary>
    /// The lists are stored by reference and drawn at once in the current mode, so later changes to
    /// them show on the next Draw.
    /// </summary>
    public void Init(List<GenericStat> statList, List<GenericStat> nextLevelStatList, List<BoostDef> boosts)
    {
        this.statList = statList;
        this.nextLevelStatList = nextLevelStatList;

        Draw();
    }

    public void Refresh(bool isShowNextLevelStats)
    {
        this.isShowNextLevel = isShowNextLevelStats;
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



        // Invalid stats are skipped without advancing the position, so valid icons sit 8 units
        // apart with no gaps: three valid stats starting at y 0 land at 0, -8 and -16.
        foreach (GenericStat stat in (isShowNextLevel ? nextLevelStatList :statList ))
        {
            if (!stat.IsValid())
            {

                continue;
            }
            GameObject iconGO = GameObject.Instantiate(iconPrefab) as GameObject;
            iconGO.transform.parent = this.transform;
            iconGO.transform.localPosition = curLoc;
            iconGO.transform.localScale = Vector3.one;
            curLoc.y -= 8f;
            GenericStatIcon icon = iconGO.GetComponent<GenericStatIcon>();
            icon.Init(stat);
            if (isShowNextLevel)
            {
                // Overwrites the label that Init drew, comparing the next-level stat with the
                // current stat of the same type.
                icon.Refresh(statList.Find(obj => obj.type == stat.type), stat);
            }

            // Copies this object's layer onto every child, inactive ones included, so the icons
            // render on the same layer as the list.
            Transform[] transforms = iconGO.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i].gameObject.layer = gameObject.layer;
            }

            statIconList.Add(icon);

        }

    }
}
