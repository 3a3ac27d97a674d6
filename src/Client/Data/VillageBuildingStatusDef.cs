/*
 * Holds a building's timed state: its phase, its start and end times, and the costs recorded when
 * the action began. It reads and writes these as JSON. timeLeft and progress derive countdown
 * values from the server-adjusted clock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
    public class VillageBuildingStatusDef : IJSONEncodable
    {
        public enum Type
        {
            Unbuilt,
            Idle,
            Building,
            Upgrading,
            Processing
        }
        public Type type = Type.Unbuilt;
        public MongoDate end = new MongoDate();
        public MongoDate start = new MongoDate();
        public List<Cost> initCosts = new List<Cost>();
        
        public virtual void PopulateFromJSON(JSONWrapper json){
            // A missing or unparsed type falls back to Unbuilt.
            type = json.GetEnum<Type>("type", Type.Unbuilt);
            json.Get<MongoDate>("end", ref end);
            json.Get<MongoDate>("start", ref start);
            // Cleared first so the loaded list replaces the old entries instead of adding to them.
            initCosts.Clear();
            json.Get<Cost>("initCosts", ref initCosts);
        }

        public virtual string ConvertToJSON(){
            JSONWrapper json = new JSONWrapper();
            json.Put("type", type.ToString());
            json.Put("end", end);
            json.Put("start", start);
            json.Put<Cost>("initCosts", initCosts);
            return json.ConvertToJSON();
        }

        public int timeLeft
        {
            get
            {
                // Rounded down and clamped, so 12.7 seconds gives 12 and -3 seconds gives 0.
                int timeLeftSeconds = Mathf.FloorToInt(ClientManager.client.SecondsUntil(end));
                if(timeLeftSeconds < 0) timeLeftSeconds = 0;
                return timeLeftSeconds;
            }
        }

        public float progress
        {
            get
            {
                // Fraction of the action that has elapsed. With start and end 100 seconds apart
                // and a timeLeft of 25, progress is 0.75.
                return (1 - (float)timeLeft / (float)(end.sec - start.sec));
            }
        }
    }

}
