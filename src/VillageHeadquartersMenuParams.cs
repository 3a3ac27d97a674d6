/// <summary>
/// Headquarters menu parameters, adding the tab type to open first.
/// </summary>
public class VillageHeadquartersMenuParams : VillageBuildingMenuParams {
	public VillageHeadquartersTabItem.Type initPanelType;
}
