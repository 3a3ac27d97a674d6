/*
 * PersonIDs names the ids of five people. PersonInfo holds one person's id, name and description
 * read from JSON, and GetIcon picks an icon name by id.
 */
using Client;

namespace Client.Data.Codex
{
    public class PersonIDs
    {
        public const int CATLIN_THE_BOTANIST = 0;
        public const int CAPTAIN_AEGIR = 1;
        public const int TREE_ELDER_KOERA = 2;
        public const int GUSTAF_THE_EXPLORER = 3;
        public const int EMIR = 4;
    }

    public class PersonInfo : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("_id", ref this.id);
            json.Get("n", ref this.name);
            json.Get("d", ref this.description);
        }

        /// <summary>
        /// Only two ids have icons: 1 returns "icon_captainaegir" and 2 returns "icon_elderkoera";
        /// 0, 3, 4 or any other id return an empty string.
        /// </summary>
        public string GetIcon()
        {
            switch (this.id) {
                case PersonIDs.CAPTAIN_AEGIR:
                    return "icon_captainaegir";
                case PersonIDs.TREE_ELDER_KOERA:
                    return "icon_elderkoera";
            }
            return string.Empty;
        }
        
        public int id;
        public string name;
        public string description;
    }
}
