/*
 * Village building definition that, after the base JSON loading, checks codex content and writes a
 * fixed type tag into its JSON.
 */
namespace Client.Data
{
	public class AllianceTowerDef : VillageBuildingDef
	{
		public AllianceTowerDef() : base()
		{
		}
		
		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);

			CheckForCodexContent();
		}
		
		protected override void CreateJSON()
		{
			base.CreateJSON();
			
			baseJson.Put("__type", "Freezer\\data\\village\\AllianceTowerDef");
		}
	}
}
