/*
 * Partial response with the current last-login level and a list of
 * PartialLastLoginPrizeProtocolModel prizes as protobuf fields 20 and 21, under DataModel number
 * 3.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(3)]
    public sealed class PartialLastLoginRewardProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "l")]
        public int currentLevel;

        /// <summary>
        /// A null or empty list is not written by protobuf-net.
        /// </summary>
        [ProtoMember(21)]
        [DataModelProperty(21, "r", true)]
        public List<PartialLastLoginPrizeProtocolModel> prizes;

        public override string ToString() {
            return "PartialLastLoginRewardProtocolModel{" +
                   "currentLevel=" + currentLevel +
                   ", prizes=" + prizes +
                   "} " + base.ToString();
        }
    }
}
