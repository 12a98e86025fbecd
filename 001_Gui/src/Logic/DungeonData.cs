/*
 * Extends DungeonBase with id, boss and floor fields and a chest list that is rebuilt from the
 * chests field on each parse. Its NPC label puts boss above the base boss/normal choice.
 * buildChestsReward renders the chests as a big-icon item list separated by spaces.
 */
using System.Collections.Generic;

namespace Logic
{
    public class DungeonData : DungeonBase
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public bool boss;

        [PropertyBinder]
        public int flr;

        public List<DungeonChest> chests = new List<DungeonChest>();

        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            // The list is reset before the base parse because _parseElement only appends; without
            // this, chests from an earlier parse would pile up.
            this.chests = new List<DungeonChest>();
            return base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "chests" && fieldValue is List<Logic.ProtocolModels.DungeonChestProtocolModel>)
            {
                List<Logic.ProtocolModels.DungeonChestProtocolModel> list = fieldValue as List<Logic.ProtocolModels.DungeonChestProtocolModel>;
                using (List<Logic.ProtocolModels.DungeonChestProtocolModel>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Logic.ProtocolModels.DungeonChestProtocolModel current = enumerator.Current;
                        DungeonChest dungeonChest = new DungeonChest();
                        dungeonChest.parse(current, false, false, false);
                        this.chests.Add(dungeonChest);
                    }
                }
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        public override string getNpcTypeLabel()
        {
            if (this.boss)
            {
                // boss takes precedence over the inherited last flag, so a boss dungeon reads
                // superboss even on the last stage.
                return "superboss";
            }
            return base.getNpcTypeLabel();
        }

        public string buildChestsReward()
        {
            return RewardData.buildItemsList(this.chests, GameRender.IconSize.BIG, false, false, " ");
        }
    }
}
