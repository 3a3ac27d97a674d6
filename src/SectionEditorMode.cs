/// <summary>
/// Lists five section editor modes. PAN is zero, so it is the default.
/// </summary>
public enum SectionEditorMode
{
    PAN,
    ROTATING,
    PLACEABLE_MOVING,
    PLACEABLE_SELECTED,
    ZOOMING
}
