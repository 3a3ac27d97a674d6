/// <summary>
/// Lists three text alignments. LEFT is zero, so it is the default.
/// </summary>
public enum TextAlign
{
    LEFT,
    CENTER,
    RIGHT
}
