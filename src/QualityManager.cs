/*
 * GetRating creates a QualityManager GameObject on first use and returns CustomQualityLevel.HIGH.
 * Start names the object and calls GetRating; by then instance is set, so the new object's own
 * Start creates nothing further.
 */
using UnityEngine;

public class QualityManager : StaticScript
{
    public static QualityManager instance;

    public static readonly CustomQualityLevel defaultLevel = CustomQualityLevel.MED;
    public static readonly CustomQualityLevel editorLevel = CustomQualityLevel.VERY_HIGH;

    public void Start()
    {
        name = "QualityManager";
        GetRating();
    }

    public static CustomQualityLevel GetRating()
    {
        if (!instance)
        {
            instance = new GameObject().AddComponent<QualityManager>();
        }
        return CustomQualityLevel.HIGH;
    }
}
