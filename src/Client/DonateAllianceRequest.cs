/*
 * Sends game.alliance.donate to a user, with an item, a troop or both serialized to JSON, after
 * the base sync fields.
 */
using DravaRel;
using Client.Data;

namespace Client
{
	public class DonateAllianceRequest : FreezerRequest
	{
		private string user;
		private ItemDef item;
		private UnitIndDef troop;


		public DonateAllianceRequest(string user, ItemDef item, UnitIndDef troop)
		{
			this.user = user;
			this.item = item;
			this.troop = troop;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.donate";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("user", user);

			// Either donation may be null; a null one is left out of the form rather than sent
			// empty.
			if (item != null) {
				form.Add ("item", item.ConvertToJSON ());
			}

			if (troop != null) {
				form.Add ("troop", troop.ConvertToJSON ());
			}
		}
	}
}
