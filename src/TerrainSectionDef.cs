/// <summary>
/// One section of a defence's terrain, as kept in DefenceDataDef.sections ("s"): the id names the
/// section prefab ("Start", a group id, "End_R" + region), and the seed fixes the section's random
/// dressing (tree colours) so that it looks the same every time the defence is loaded.
/// </summary>
public class TerrainSectionDef : IJSONEncodable, IJSONEntity
{
  public string id = string.Empty;

  public int seed;

  public virtual void PopulateFromJSON(JSONWrapper json)
  {
    // The keys "_id" and "s" must match ConvertToJSON. A seed of 0 leaves tree colours unseeded.
    json.Get("_id", ref this.id);
    json.Get("s", ref this.seed);
  }

  public virtual string ConvertToJSON()
  {
    JSONWrapper json = new JSONWrapper();
    json.Put("_id", this.id);
    json.Put("s", this.seed);
    return json.ConvertToJSON();
  }
}
