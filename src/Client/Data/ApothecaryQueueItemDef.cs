/*
 * Base apothecary queue entry holding an entry kind and a craft item id, read from and written to
 * JSON; subclasses extend the output by overriding CreateJSON.
 */
namespace Client.Data
{
    public class ApothecaryQueueItemDef : IJSONEncodable, IJSONEntity
    {
        #region Attributes

        public Type type;

        public int craftItemId;

        protected JSONWrapper baseJson;

        #endregion

        #region JSON Serialization

        public virtual void PopulateFromJSON(JSONWrapper json)
        {
            type = json.GetEnum<Type>("type", Type.Create);
            json.Get("craftItemId", ref craftItemId);
        }

        /// <summary>
        /// Builds a fresh wrapper on each call, so nothing from an earlier encode remains, and then
        /// lets the virtual CreateJSON fill it.
        /// </summary>
        public virtual string ConvertToJSON()
        {
            baseJson = new JSONWrapper();
            CreateJSON();
            return baseJson.ConvertToJSON();
        }

        protected virtual void CreateJSON()
        {
            baseJson.Put("type", type.ToString());
            baseJson.Put("craftItemId", craftItemId);
        }

        #endregion

        #region Logic

        #region Text

        public virtual string GetCurrentText()
        {
            return string.Empty;
        }

        #endregion

        #endregion

        public enum Type
        {
            Create = 0,
            /// <summary>
            /// An alias with the same value 0, so a switch on Create also matches CreateItem.
            /// </summary>
            CreateItem = Create
        }
    }
}
