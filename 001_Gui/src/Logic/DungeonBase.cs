/*
 * Base record for a dungeon: timing, level and finished flags are bound from data. _parseElement
 * builds a reward and an opponent list from the rwd and ops fields. isStarted compares a
 * millisecond timestamp against etm in seconds, and hasChangedHP scans the opponents for partly
 * lost health. DungeonData extends both the parsing and the NPC label.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    public class DungeonBase : AbstractData
    {
        [PropertyBinder]
        public int etm;

        [PropertyBinder]
        public int lvl;

        [PropertyBinder]
        public int ctm;

        [PropertyBinder]
        public int atm;

        [PropertyBinder]
        public bool fn;

        [PropertyBinder]
        public bool last;

        public RewardData reward;

        public List<NPCSearchData> opponents;

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "rwd" && fieldValue is Logic.ProtocolModels.ScriptPrizeProtocolModel)
            {
                this.reward = new RewardData();
                this.reward.parse(fieldValue, false, false, false);
                return true;
            }
            if (fieldName == "ops" && fieldValue is List<Logic.ProtocolModels.BattleFindNPCProtocolModel>)
            {
                List<Logic.ProtocolModels.BattleFindNPCProtocolModel> list = fieldValue as List<Logic.ProtocolModels.BattleFindNPCProtocolModel>;
                // Capacity is set from the source count, and the list is replaced on each parse
                // rather than appended to.
                this.opponents = new List<NPCSearchData>(list.Count);
                using (List<Logic.ProtocolModels.BattleFindNPCProtocolModel>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Logic.ProtocolModels.BattleFindNPCProtocolModel current = enumerator.Current;
                        NPCSearchData nPCSearchData = new NPCSearchData();
                        nPCSearchData.parse(current, false, false, false);
                        this.opponents.Add(nPCSearchData);
                    }
                }
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        public virtual string getNpcTypeLabel()
        {
            // The last stage is labeled boss; DungeonData can override this with superboss.
            if (this.last)
            {
                return "boss";
            }
            return "normal";
        }

        public bool isStarted(long stm)
        {
            return this.isStarted(stm, true);
        }

        public bool isStarted(long stm, bool checkFinished)
        {
            // stm is cut to whole seconds before it is compared with etm. For example, stm
            // 1,700,000 gives 1700, which counts as started only if etm is above 1700, lvl is
            // positive and, when checked, fn is false.
            return this.lvl > 0 && (int)(stm / 1000) < this.etm && (!checkFinished || !this.fn);
        }

        public bool isFinished()
        {
            return this.fn;
        }

        public bool hasChangedHP()
        {
            if (this.opponents != null)
            {
                using(List<NPCSearchData>.Enumerator enumerator = this.opponents.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        // Only a ratio strictly between 0 and 1 counts, so opponents at full or
                        // zero hppr do not give true.
                        if (current.hppr > 0f && current.hppr < 1f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }
    }
}
