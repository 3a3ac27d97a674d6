/*
 * A levelled definition. It saves and loads its level under "l" and raises onLevelUpdated after
 * each change. ConvertToJSON makes a fresh baseJson before it calls CreateJSON, so an override
 * must call base.CreateJSON and may only add keys to baseJson from inside that call.
 */
using System;

public class BasicDef : IJSONEncodable, IJSONEntity
{
  public Action onUpdated;

  public Action onLevelUpdated;

  /// <summary>
  /// A negative level means not built, and displayLevel shows level 0 as 1.
  /// </summary>
  public int level;

  public int displayLevel
  {
    get
    {
      return this.level + 1;
    }
  }

  public bool isBuilt
  {
    get
    {
      return this.level >= 0;
    }
  }

  protected JSONWrapper baseJson;

  public virtual void PopulateFromJSON(JSONWrapper json)
  {
    json.Get("l", ref this.level);
  }

  public virtual string ConvertToJSON()
  {
    this.baseJson = new JSONWrapper();
    this.CreateJSON();
    return this.baseJson.ConvertToJSON();
  }

  protected virtual void CreateJSON()
  {
    this.baseJson.Put("l", this.level);
  }

  public virtual void Upgrade()
  {
    ++this.level;
    this.OnLevelUpdated();
  }

  /// <summary>
  /// The level is clamped at 0, so a downgrade never makes a built item unbuilt.
  /// </summary>
  public virtual void Downgrade()
  {
    --this.level;
    if (this.level < 0)
    {
      this.level = 0;
    }
    this.OnLevelUpdated();
  }

  public virtual void RefreshLevel(int level)
  {
    this.level = level;
    this.OnLevelUpdated();
  }

  protected void OnUpdated()
  {
    if (this.onUpdated == null)
    {
      return;
    }

    this.onUpdated();
  }

  public void OnLevelUpdated()
  {
    if (this.onLevelUpdated == null)
    {
      return;
    }

    this.onLevelUpdated();
  }
}
