/*
 * Wraps a single known item id for JSON exchange, stored under "id" and left at -1 until read.
 */
namespace Client.Data
{
    public class KnownItemDef : IJSONEncodable, IJSONEntity
    {
        public int id = -1;

        public KnownItemDef()
        {

        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("id", ref id);
        }

        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put("id", id);
            return json.ConvertToJSON();
        }

    }
}
