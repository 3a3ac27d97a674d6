/*
 * Declares the contract for a request: fill an auth form, handle its result, and name its command.
 */
namespace DravaRel
{
	public abstract class ClientRequest
	{
		public abstract void Populate(AuthWWWForm form);
		public abstract void OnResult(AuthWWW.Result result);
	    public abstract string GetCommand();
	}	
}
