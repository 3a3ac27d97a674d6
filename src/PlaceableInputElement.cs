/*
 * Input element that carries a placeable type as its identifier.
 */
using Client.Data.Codex;

public class PlaceableInputElement : InputElement {

	public PlaceableInfo.Type id;

}
