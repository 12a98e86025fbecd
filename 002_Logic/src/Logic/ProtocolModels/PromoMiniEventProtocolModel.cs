/*
 * Describes an optional mini-event within a promo event. It has a label, an active time window and
 * a separate show window. Every member is nullable and has true as its first flag, so any of them
 * may be absent.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoMiniEventProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "label", true, false, false, false)]
        public String shortName;

        /// <summary>
        /// This model's start key is "stm", whereas the promo event models use "start" for the same
        /// tag-5 field name.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "stm", true, false, false, false)]
        public Int64? startTimeMS;

        [ProtoMember(3)]
        [DataModelProperty(3, "etm", true, false, false, false)]
        public Int64? endTimeMS;

        /// <summary>
        /// The show window is stored apart from the active window. Nothing here requires one to lie
        /// inside the other.
        /// </summary>
        [ProtoMember(4)]
        [DataModelProperty(4, "shstm", true, false, false, false)]
        public Int64? showStartTimeMS;

        [ProtoMember(5)]
        [DataModelProperty(5, "shetm", true, false, false, false)]
        public Int64? showEndTimeMS;

        /// <summary>
        /// Null times print as empty text, and the label is wrapped in single quotes.
        /// </summary>
        public override string ToString() {
            return "PromoMiniEventProtocolModel{" +
                "shortName='" + shortName + '\'' +
                ", startTimeMS=" + startTimeMS +
                ", endTimeMS=" + endTimeMS +
                ", showStartTimeMS=" + showStartTimeMS +
                ", showEndTimeMS=" + showEndTimeMS +
                '}';
        }
    }
}
