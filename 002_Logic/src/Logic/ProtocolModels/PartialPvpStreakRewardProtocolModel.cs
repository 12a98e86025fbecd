/*
 * Partial response for a pvp streak reward, giving the int wave and a ScriptPrizeProtocolModel
 * reward as protobuf fields 101 and 102, under DataModel number 35.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(35)]
    public sealed class PartialPvpStreakRewardProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(101)]
        [DataModelProperty(101, "wave")]
        public int wave;

        [ProtoMember(102)]
        [DataModelProperty(102, "reward")]
        public ScriptPrizeProtocolModel reward;

        public override string ToString() {
            return "PartialPvpStreakRewardProtocolModel{" +
                   "wave=" + wave +
                   ", reward=" + reward +
                   "} " + base.ToString();
        }
    }
}
