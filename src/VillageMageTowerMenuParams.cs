/// <summary>
/// Mage tower menu parameters, adding the tab type to open first.
/// </summary>
public class VillageMageTowerMenuParams : VillageBuildingMenuParams {
	public VillageMageTowerTabItem.Type initPanelType;
}
