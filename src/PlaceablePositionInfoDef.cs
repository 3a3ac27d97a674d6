/*
 * Records how a placeable was positioned, as an integer kind: empty, random or mine guard.
 */
using UnityEngine;

public class PlaceablePositionInfoDef : IJSONEncodable, IJSONEntity
{
    public const int TYPE_EMPTY = 0;

    public const int TYPE_RANDOM = 1;

    public const int TYPE_MINE_GUARD = 2;

    public int type;

    public PlaceablePositionInfoDef()
        : base()
    {
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("t", ref this.type);
    }

    public virtual string ConvertToJSON()
    {
        JSONWrapper jSONWrapper = new JSONWrapper();
        // The number is written as its decimal text, for example "2".
        jSONWrapper.Put("t", this.type.ToString());
        return jSONWrapper.ConvertToJSON();
    }
}
