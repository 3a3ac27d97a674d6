/*
 * A defence layout type for after an attack, which keeps the base loading and saving unchanged.
 */
namespace Client.Data
{
  public class DefencePostAttackDataDef : DefenceDataDef
  {
    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
    }

    protected override void CreateJSON()
    {
      base.CreateJSON();
    }
  }
}
