/*
 * Integer constants for village building ids. VillageBuildingInfo compares its id with 0, the
 * HEADQUARTERS value, to choose the short name "HQ".
 */
namespace Client.Data.Codex
{
  public class VillageBuildingIDs
  {


    public VillageBuildingIDs()
    {
    }
    public const int HEADQUARTERS = 0;

    public const int GOLD_VAULT = 1;

    public const int BARRACKS = 2;

    public const int TRAINING_CAMP = 3;

    public const int ARCHITECT = 4;


    public const int STOREHOUSE = 5;

    public const int ARMOURY = 6;

    public const int MAGE_TOWER = 7;

    public const int MENAGERIE = 8;

    public const int APOTHECARY = 9;

    public const int ALLIANCE_TOWER = 10;

    /// <summary>
    /// Numbering skips from 10 to 20 here.
    /// </summary>
    public const int GLOWBERRY_BUSH = 20;
  }
}
