/*
 * Holds the mailbox sequence id read from JSON; Clear deletes all cached mail through
 * CacheManager.
 */
namespace Client.Data
{
    public class MailBox : IJSONEntity
    {
		public int sequenceId;

        public void PopulateFromJSON(JSONWrapper json)
        {
			json.Get("sequenceId", ref sequenceId);
        }

        public void Clear()
        {
			CacheManager.DeleteAllMail();
        }
    }
}
