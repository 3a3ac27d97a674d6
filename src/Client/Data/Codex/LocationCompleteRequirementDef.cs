/*
 * Pairs a location completion requirement with whether it has been met.
 */
namespace Client.Data.Codex
{
    public class LocationCompleteRequirementDef
    {
        public LocationCompleteRequirement requirement;
        public bool isDone;
    }
}
