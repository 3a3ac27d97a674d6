/*
 * A queue entry that keeps the item to craft in its own itemId field. It writes a __type tag,
 * which the apothecary's factory map uses to rebuild it as this class.
 */
namespace Client.Data
{
    public class ApothecaryQueueItemCreateItemDef : ApothecaryQueueItemDef
    {
        #region Attributes

        public int itemId;

        #endregion

        #region JSON Serialization

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("itemId", ref itemId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            baseJson.Put("__type", "Freezer\\data\\village\\ApothecaryQueueItemCreateItemDef");
            baseJson.Put("itemId", itemId);
        }

        #endregion

        #region Logic

        #region Text

        /// <summary>
        /// Describes the craft using the codex name of itemId.
        /// </summary>
        public override string GetCurrentText()
        {
            return "creating a " + Data.Codex.CodexItems.instance.GetItem(itemId).name;
        }

        #endregion

        #endregion
    }
}
