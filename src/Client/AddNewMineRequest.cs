/*
 * Sends the game.addNewMine command, putting the region string in form field "r" after the base
 * FreezerRequest sync fields.
 */
using DravaRel;

namespace Client
{
	public class AddNewMineRequest : FreezerRequest
	{
		private string region;

		public AddNewMineRequest (string region)
		{
			this.region = region;
		}

		public override void OnResult (AuthWWW.Result result)
		{
		}

		public override string GetCommand ()
		{
			return "game.addNewMine";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("r", region);
		}
	}
}
