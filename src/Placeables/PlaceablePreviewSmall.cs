public class PlaceablePreviewSmall : PlaceablePreview {}
