/*
 * Describes one level of something upgradable: its time, stats, costs, requirements and credits,
 * read from JSON with each list emptied before its read. The float properties expose single stats
 * by type. Each goes through GetStat and returns the first matching stat's amount1, or 0 when the
 * level has no such stat.
 */
using System.Collections.Generic;
using System;

namespace Client.Data.Codex
{
    public class Level : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("t", ref this.time);
            // Cleared first so stats from an earlier populate of this object do not linger among
            // the new ones.
            this.stats.Clear();
            json.Get<GenericStat>("s", ref this.stats);
            this.costs.Clear();
            json.Get<Cost>("c", ref this.costs);
            this.requirements.Clear();
            json.Get<Requirement>("r", ref this.requirements);
            json.Get("cr", ref this.credits);
        }

        public int id;
        public int time;
        public List<GenericStat> stats = new List<GenericStat>();
        public List<Cost> costs = new List<Cost>();
        public List<Requirement> requirements = new List<Requirement>();
        public int credits;

        //  compatibility
        public float health {
            get {
                // Same pattern in all five properties: a level with no Health stat reports 0
                // rather than failing.
                GenericStat stat = this.GetStat(GenericStat.Type.Health);
                if (stat != null)
                    return stat.amount1;
                else
                    return 0f;
            }
        }

        public float armour {
            get {
                GenericStat stat = this.GetStat(GenericStat.Type.Armour);
                if (stat != null)
                    return stat.amount1;
                else
                    return 0f;
            }
        }

        public float magicArmour {
            get {
                GenericStat stat = this.GetStat(GenericStat.Type.MagicArmour);
                if (stat != null)
                    return stat.amount1;
                else
                    return 0f;
            }
        }

        public float corruptedMagicArmour {
            get {
                GenericStat stat = this.GetStat(GenericStat.Type.CorruptedMagicArmour);
                if (stat != null)
                    return stat.amount1;
                else
                    return 0f;
            }
        }

        public float fireArmour {
            get {
                GenericStat stat = this.GetStat(GenericStat.Type.FireArmour);
                if (stat != null)
                    return stat.amount1;
                else
                    return 0f;
            }
        }

        /// <summary>
        /// List.Find returns the first stat of the type, so with duplicates the later ones are
        /// ignored; with none it yields null, which the properties above turn into 0.
        /// </summary>
        public GenericStat GetStat(GenericStat.Type type)
        {
            return this.stats.Find((GenericStat obj) => {
                return obj.type == type;
            });
        }
    }
}
