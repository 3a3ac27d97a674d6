/*
 * One attack rank entry, read from the short JSON keys a, t and p.
 */
namespace Client.Data.Codex
{
	public class AttackRankLevel : IJSONEntity
	{
		public int amount;
		public string title;
		public int pips;

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("a", ref amount);
			json.Get("t", ref title);
			json.Get("p", ref pips);
		}
	}
}
