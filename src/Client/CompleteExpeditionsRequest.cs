/*
 * Reports finished expeditions along with a barracks level: Populate sends the level under "bL"
 * and the expedition list as JSON text under "e".
 */
using System.Collections.Generic;

namespace Client
{
    public class CompleteExpeditionsRequest : FreezerRequest
    {
        private int barracksLevel;
        /// <summary>
        /// Public and preset to an empty list, but the constructor always overwrites it with its
        /// argument.
        /// </summary>
        public List<Data.ExpeditionDef> expeditions = new List<Data.ExpeditionDef>();

        public CompleteExpeditionsRequest(int barracksLevel, List<Data.ExpeditionDef> expeditions)
        {
            this.barracksLevel = barracksLevel;
            this.expeditions = expeditions;
        }

        public override void OnResult(AuthWWW.Result result)
        {
        }

        public override string GetCommand()
        {
            return "game.completeExpeditions";
        }

        public override void Populate(AuthWWWForm form)
        {
            base.Populate(form);
            form.Add("bL", barracksLevel);
            JSONWrapper jsonWrapper = new JSONWrapper();
            // Inside the JSON the list sits under "exp" while the form field itself is named "e";
            // changing either key changes what is sent.
            jsonWrapper.Put<Data.ExpeditionDef>("exp", expeditions);
            form.Add("e", jsonWrapper.ConvertToJSON());
        }
    }
}
