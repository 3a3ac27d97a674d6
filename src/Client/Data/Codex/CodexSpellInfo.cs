/*
 * Spell entry read from JSON: its id under key _id, plus name, description, animation name and a
 * float damage.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class SpellInfo : IJSONEntity
	{
		public int		id				= 0;
		public string	name;
		public string	description;
		public string	anim;
		public float	damage			= 0;
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("name", ref name);
			json.Get("description", ref description);
			json.Get("anim", ref anim);
			json.Get("damage", ref damage);
		}
	}
}
