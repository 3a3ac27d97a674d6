
/*
 * Posts a feed entry with a type and target, an optional message, a rank, a date hint and the
 * client version under "v".
 */
namespace Client
{
	public class FeedRequest : FreezerRequest
	{	
		private string type;
		private string target;
		private string msg = string.Empty;
		private int rank;
		private int dateHint;
		private string version;
		
		public FeedRequest(string type, string target, string msg, int rank, int dateHint, string version)
		{
			this.type = type;
			this.target = target;
			this.msg = msg;
			this.rank = rank;
			this.dateHint = dateHint;
			this.version = version;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.feed";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("type", type);
			form.Add("target", target);
			
			// An empty msg leaves the "msg" field out instead of sending an empty string; msg must
			// not be null, since its Length is read here.
			if(msg.Length > 0)
				form.Add("msg", msg);
			
			if(msg.Length > 0)
				form.Add("rank", rank);
			
			form.Add("dateHint", dateHint);
			form.Add("v", version);
		}
	}
}
