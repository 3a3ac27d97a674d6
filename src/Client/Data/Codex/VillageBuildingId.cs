namespace Client.Data.Codex
{
  // The ids of the village buildings (VillageBuildingDef.id), as the building menus name them.
  public enum VillageBuildingId
  {
    /// <summary>
    /// Each value is taken from the matching constant, so casting an id to the enum and back keeps
    /// the number.
    /// </summary>
    Headquarters = VillageBuildingIDs.HEADQUARTERS,
    GoldVault = VillageBuildingIDs.GOLD_VAULT,
    MageTower = VillageBuildingIDs.MAGE_TOWER
  }
}
