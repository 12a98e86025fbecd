/*
 * Partial response wrapping one RatingEventStatsProtocolModel as protobuf field 101, under
 * DataModel number 38.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(38)]
    public sealed class PartialRatingEventStatsProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(101)]
        [DataModelProperty(101, "stats", false, true)]
        public RatingEventStatsProtocolModel stats;

        public override string ToString() {
            // A null stats object prints as nothing after "stats=".
            return "PartialRatingEventStatsProtocolModel{" +
                   "stats=" + stats +
                   "} " + base.ToString();
        }
    }
}
