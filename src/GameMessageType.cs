/// <summary>
/// Lists ten game message identifiers, from hero attacks and item events to range-indicator
/// updates.
/// </summary>
public enum GameMessageType
{
    OnHeroAttacked,
    OnHeroAttack,
    OnItemsGenerated,
    OnItemCollected,
    OnPlaceableStateUpgraded,
    OnGameTimeUp,
    HideRangeIndicator,
    RefreshRangeIndicator,
    OnGoldMineUpgraded,
    OnPlaceableLevelChanged
}
