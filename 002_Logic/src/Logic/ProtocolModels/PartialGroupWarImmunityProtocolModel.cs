/*
 * Partial response carrying a group's war immunity timing: start, end, next and free values, all
 * longs. They are protobuf fields 20 to 23 under DataModel number 17.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(17)]
    public sealed class PartialGroupWarImmunityProtocolModel : PartialResponseProtocolModel {
        /// <summary>
        /// Zero values are not written by protobuf-net and read back as zero, so an unset time and
        /// a time of 0 look the same.
        /// </summary>
        [ProtoMember(20)]
        [DataModelProperty(20, "wimmst")]
        public long warImmunityStart;

        [ProtoMember(21)]
        [DataModelProperty(21, "wimmend")]
        public long warImmunityEnd;

        [ProtoMember(22)]
        [DataModelProperty(22, "wimmnext")]
        public long warImmunityNext;

        [ProtoMember(23)]
        [DataModelProperty(23, "wimmfree")]
        public long warImmunityFree;

        public override string ToString() {
            return "PartialGroupWarImmunityProtocolModel{" +
                   "warImmunityStart=" + warImmunityStart +
                   ", warImmunityEnd=" + warImmunityEnd +
                   ", warImmunityNext=" + warImmunityNext +
                   ", warImmunityFree=" + warImmunityFree +
                   "} " + base.ToString();
        }
    }
}
