/*
 * Fills one requirement row: both text lines are shown in uppercase and committed to their meshes,
 * and the tick appears only when the requirement is done.
 */
using UnityEngine;
using System;

public class RequirementStatusPanel : MonoBehaviour {

    public tk2dTextMesh contentLabel1;
    public tk2dTextMesh contentLabel2;
    public GeekSprite leftSprite;
    public GeekSprite middleSprite;
    public GeekSprite rightSprite;
    public GameObject tick;

    public void UpdateStatus(string text1, string text2, bool isDone) {
        contentLabel1.text = text1.ToUpper();
        contentLabel1.Commit();
        contentLabel2.text = text2.ToUpper();
        contentLabel2.Commit();
        tick.gameObject.SetActive(isDone);
    }
}
