/*
 * Battle search result holding optional lists of hero and NPC candidates, plus the current region
 * id and a flag; either list may be null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class BattleFindResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "heroes", true, false, false, false)]
        public List<BattleFindHeroProtocolModel> heroes;

        [ProtoMember(2)]
        [DataModelProperty(2, "npcs", true, false, false, false)]
        public List<BattleFindNPCProtocolModel> npcs;

        [ProtoMember(3)]
        [DataModelProperty(3, "cur", false, false, false, false)]
        public int currentRegionId;

        [ProtoMember(4)]
        [DataModelProperty(4, "blcw", false, false, false, false)]
        public bool blockCoward;

        /// <summary>
        /// A null list prints as empty text, and a filled one prints as its type name rather than
        /// its entries.
        /// </summary>
        public override string ToString()
        {
            return "BattleFindResponseProtocolModel{" + "heroes=" + heroes + ", npcs=" + npcs + ", currentRegionId=" +
                   currentRegionId + ", blockCoward=" + blockCoward + '}';
        }
    }
}
