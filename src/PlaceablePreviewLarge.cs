/// <summary>
/// Adds nothing to PlaceablePreview; only its type differs.
/// </summary>
public class PlaceablePreviewLarge : PlaceablePreview {}
