/*
 * Gives a definition a hex-grid position and a rotation and serializes them. Both property setters
 * raise onMoved, which lets listeners react to moves. PopulateFromJSON writes the backing fields
 * directly, so loading from JSON does not fire onMoved.
 */
using System;

public class HexEntityDef : BasicDef
{
    public Action onMoved;

    private HexVector _position = new HexVector(0, 0, 0, 1, 1);

    private int _rotation;

    public HexEntityDef()
        : base()
    {
    }

    public HexVector position
    {
        get
        {
            return this._position;
        }
        set
        {
            this._position = value;
            // The event fires on every assignment, even when the value does not change.
            this.OnMoved();
        }
    }

    public int rotation
    {
        get
        {
            return this._rotation;
        }
        set
        {
            this._rotation = value;
            this.OnMoved();
        }
    }

    protected override void CreateJSON()
    {
        base.CreateJSON();
        this.baseJson.Put("__type", "Freezer\\data\\defence\\HexEntityDef");
        this.baseJson.Put("p", this._position);
        this.baseJson.Put("r", this._rotation);
    }

    public override void PopulateFromJSON(JSONWrapper json)
    {
        base.PopulateFromJSON(json);
        // This writes the backing fields directly and does not raise onMoved.
        json.Get<HexVector>("p", ref this._position);
        json.Get("r", ref this._rotation);
    }

    protected void OnMoved()
    {
        // Nothing happens when no listener is attached.
        if (this.onMoved != null)
        {
            this.onMoved();
        }
    }
}
