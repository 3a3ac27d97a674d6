
/*
 * Loads a full location as a guest command, sending the location id, an edit-mode flag and a
 * bundle version after the base fields.
 */
namespace Client
{
	public class GetLocationFullRequest : FreezerRequest
	{	
		private int locationId;
		private bool isEditMode;
		private int versionBundle;
		
		public GetLocationFullRequest(int locationId, bool isEditMode, int versionBundle)
		{
			this.locationId = locationId;
			this.isEditMode = isEditMode;
			this.versionBundle = versionBundle;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "guest.getLocationFull";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			// Only the id is turned into text before adding, so 42 goes in as the string "42",
			// while vB is passed as an int.
			form.Add("id", locationId.ToString());
			form.Add("isEd", isEditMode);
			form.Add("vB", versionBundle);
		}
	}
}
