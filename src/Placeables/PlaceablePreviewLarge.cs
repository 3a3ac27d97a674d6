public class PlaceablePreviewLarge : PlaceablePreview {}
