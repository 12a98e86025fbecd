/*
 * Groups the rank rewards for one named level range. The name and the min and max levels match the
 * shape of the plain range model, and a nullable list of rank rewards is added after them.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoEventRatingRangeRankRewardsProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "name", false, false, false, false)]
        public String name;

        [ProtoMember(2)]
        [DataModelProperty(2, "min", false, false, false, false)]
        public Int32 minLevel;

        [ProtoMember(3)]
        [DataModelProperty(3, "max", false, false, false, false)]
        public Int32 maxLevel;

        /// <summary>
        /// The elements are rank reward models, each with a rank span and a prize. The first flag
        /// is true, as on the other nullable members.
        /// </summary>
        [ProtoMember(4)]
        [DataModelProperty(4, "rewards", true, false, false, false)]
        public List<PromoEventRatingRankRewardProtocolModel> rewards;

        /// <summary>
        /// Concatenating the rewards list prints its type name, not its elements.
        /// </summary>
        public override string ToString() {
            return "PromoEventRatingRangeRankRewardsProtocolModel{" +
                "name='" + name + '\'' +
                ", minLevel=" + minLevel +
                ", maxLevel=" + maxLevel +
                ", rewards=" + rewards +
                '}';
        }
    }
}
