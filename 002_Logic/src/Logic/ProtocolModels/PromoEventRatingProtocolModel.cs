/*
 * Describes a rating-type promo event: id, label, a permanent flag and a list of level ranges,
 * plus an optional time window, currency switch and type. The first four members are non-nullable
 * with a false first flag. The last four are nullable with a true first flag.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoEventRatingProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public Int32 id;

        [ProtoMember(2)]
        [DataModelProperty(2, "label", false, false, false, false)]
        public String shortName;

        /// <summary>
        /// This is a plain Boolean, so a missing value reads as false and cannot be told apart from
        /// an explicit false.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "rtperm", false, false, false, false)]
        public Boolean ratingPermanent;

        /// <summary>
        /// Each element is a name with min and max levels. The list's first flag is false, unlike
        /// the nullable members below.
        /// </summary>
        [ProtoMember(4)]
        [DataModelProperty(4, "ranges", false, false, false, false)]
        public List<PromoEventRangeProtocolModel> ranges;

        /// <summary>
        /// The start and end times use Int64, like the matching fields on the promo event model.
        /// The end key here is also "etm".
        /// </summary>
        [ProtoMember(5)]
        [DataModelProperty(5, "start", true, false, false, false)]
        public Int64? startTimeMS;

        [ProtoMember(6)]
        [DataModelProperty(6, "etm", true, false, false, false)]
        public Int64? endTimeMS;

        [ProtoMember(7)]
        [DataModelProperty(7, "evc", true, false, false, false)]
        public Boolean? useEventCurrency;

        [ProtoMember(8)]
        [DataModelProperty(8, "type", true, false, false, false)]
        public Int32? eventType;

        /// <summary>
        /// The ranges list prints as its type name, not as the ranges it holds.
        /// </summary>
        public override string ToString() {
            return "PromoEventRatingProtocolModel{" +
                "id=" + id +
                ", shortName='" + shortName + '\'' +
                ", ratingPermanent=" + ratingPermanent +
                ", ranges=" + ranges +
                ", startTimeMS=" + startTimeMS +
                ", endTimeMS=" + endTimeMS +
                ", useEventCurrency=" + useEventCurrency +
                ", eventType=" + eventType +
                '}';
        }
    }
}
