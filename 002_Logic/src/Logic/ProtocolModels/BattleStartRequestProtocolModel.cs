/*
 * Request to start a battle against a target id in a region, with optional revenge details: a list
 * of ids, a single battle id, and flags for simple revenge, ignoring shields and best-robbery
 * revenge.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class BattleStartRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "t", false, false, false, false, "0")]
        public int targetId;

        [DataModelProperty(2, "r", false, false, false, false, "0")]
        [ProtoMember(2)]
        public int regionId;

        /// <summary>
        /// Only targetId and regionId are non-nullable; every other field may be null, and ToString
        /// prints each null as empty text.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "revenge", true, false, false, false)]
        public List<int> revengeIds;

        [DataModelProperty(4, "sr", true, false, false, false)]
        [ProtoMember(4)]
        public bool? simpleRevenge;

        [DataModelProperty(5, "is", true, false, false, false)]
        [ProtoMember(5)]
        public bool? ignoreShield;

        /// <summary>
        /// A single optional battle id, kept apart from the revengeIds list; nothing here checks
        /// that both are not set at once.
        /// </summary>
        [ProtoMember(6)]
        [DataModelProperty(6, "bi", true, false, false, false)]
        public int? revengeBattleId;

        [ProtoMember(7)]
        [DataModelProperty(7, "br", true, false, false, false)]
        public bool? revengeForBestRobbery;

        public override string ToString()
        {
            return "BattleStartRequestProtocolModel{" + "targetId=" + targetId + ", regionId=" + regionId +
                   ", revengeIds=" + revengeIds + ", simpleRevenge=" + simpleRevenge + ", ignoreShield=" +
                   ignoreShield + ", revengeBattleId=" + revengeBattleId + ", revengeForBestRobbery=" +
                   revengeForBestRobbery + '}';
        }
    }
}
