/*
 * Holds integer map coordinates and round-trips them through JSON under "x" and "y"; the
 * parameterless constructor leaves both at 0.
 */
namespace Client.Data.Codex
{
    public class MapPosition : IJSONEncodable, IJSONEntity
    {
        public MapPosition() {
        }

        public void PopulateFromJSON(JSONWrapper json) {
            json.Get("x", ref this.x);
            json.Get("y", ref this.y);
        }

        public string ConvertToJSON() {
            JSONWrapper json = new JSONWrapper();
            json.Put("x", this.x);
            json.Put("y", this.y);
            return json.ConvertToJSON();
        }

        public int x;
        public int y;
    }
}
