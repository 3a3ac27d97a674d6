/*
 * Groups Drop entries under one chance value, reading the chance from "c" and the entry list from
 * "d".
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class DropGroup : IJSONEntity
	{
		public float chance;
		public List<Drop> drops = new List<Drop>();

		public DropGroup()
		{
		}

		public void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("c", ref chance);
			json.Get<Drop>("d", ref drops);
		}
	}
}
