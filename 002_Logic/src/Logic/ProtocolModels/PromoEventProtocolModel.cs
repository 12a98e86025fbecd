/*
 * Describes a promo event. It has a required id and label, an optional type, and an optional start
 * and end time. It also carries a set of nullable on/off switches, an optional nested mini-event,
 * a lab discount and a hot-news type string. Every member except id and shortName is nullable and
 * has true as its first DataModelProperty flag. ToString prints all of them, including the
 * mini-event through its own ToString.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoEventProtocolModel : AbstractData {
        /// <summary>
        /// Tags go 1, 3, 4. protobuf matches by number, so no member here receives field 2.
        /// </summary>
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public Int32 id;

        /// <summary>
        /// The key is "label" while the member is shortName. Renaming the member keeps its tag and
        /// key unchanged, because both are written explicitly in the attributes.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "label", false, false, false, false)]
        public String shortName;

        [ProtoMember(4)]
        [DataModelProperty(4, "type", true, false, false, false)]
        public Int32? eventType;

        /// <summary>
        /// The time fields are Int64 because an Int32 tops out at 2,147,483,647. Note that the end
        /// field's key is "etm" while the start field's key is "start".
        /// </summary>
        [ProtoMember(5)]
        [DataModelProperty(5, "start", true, false, false, false)]
        public Int64? startTimeMS;

        [ProtoMember(6)]
        [DataModelProperty(6, "etm", true, false, false, false)]
        public Int64? endTimeMS;

        /// <summary>
        /// Each switch from here through lottery has three states: true, false, or null when not
        /// sent. A test such as items == true treats null the same as false.
        /// </summary>
        [ProtoMember(7)]
        [DataModelProperty(7, "items", true, false, false, false)]
        public Boolean? items;

        [ProtoMember(8)]
        [DataModelProperty(8, "presents", true, false, false, false)]
        public Boolean? presents;

        [ProtoMember(9)]
        [DataModelProperty(9, "npcs", true, false, false, false)]
        public Boolean? npcs;

        [ProtoMember(10)]
        [DataModelProperty(10, "rating", true, false, false, false)]
        public Boolean? rating;

        [ProtoMember(11)]
        [DataModelProperty(11, "titles", true, false, false, false)]
        public Boolean? titles;

        [ProtoMember(12)]
        [DataModelProperty(12, "shop", true, false, false, false)]
        public Boolean? shopEvent;

        [ProtoMember(13)]
        [DataModelProperty(13, "ads1", true, false, false, false)]
        public Boolean? useAds1;

        [ProtoMember(14)]
        [DataModelProperty(14, "ads2", true, false, false, false)]
        public Boolean? useAds2;

        [ProtoMember(15)]
        [DataModelProperty(15, "ads3", true, false, false, false)]
        public Boolean? useAds3;

        [ProtoMember(16)]
        [DataModelProperty(16, "buffs", true, false, false, false)]
        public Boolean? buffs;

        [ProtoMember(17)]
        [DataModelProperty(17, "ibuffs", true, false, false, false)]
        public Boolean? itemBuffs;

        [ProtoMember(18)]
        [DataModelProperty(18, "lottery", true, false, false, false)]
        public Boolean? lottery;

        /// <summary>
        /// This is the only nested model reference in the event. It stays null when the message
        /// carries no field 19.
        /// </summary>
        [ProtoMember(19)]
        [DataModelProperty(19, "minievt", true, false, false, false)]
        public PromoMiniEventProtocolModel miniEvent;

        /// <summary>
        /// Nullable Int32, so "no discount sent" (null) differs from a discount of 0.
        /// </summary>
        [ProtoMember(20)]
        [DataModelProperty(20, "labDiscount", true, false, false, false)]
        public Int32? laboratoryDiscount;

        [ProtoMember(21)]
        [DataModelProperty(21, "hotNewsType", true, false, false, false)]
        public String hotNewsType;

        /// <summary>
        /// Null switches and times print as empty text, and a null miniEvent prints as nothing
        /// after "miniEvent=".
        /// </summary>
        public override string ToString() {
            return "PromoEventProtocolModel{" +
                "id=" + id +
                ", shortName='" + shortName + '\'' +
                ", eventType=" + eventType +
                ", startTimeMS=" + startTimeMS +
                ", endTimeMS=" + endTimeMS +
                ", items=" + items +
                ", presents=" + presents +
                ", npcs=" + npcs +
                ", rating=" + rating +
                ", titles=" + titles +
                ", shopEvent=" + shopEvent +
                ", useAds1=" + useAds1 +
                ", useAds2=" + useAds2 +
                ", useAds3=" + useAds3 +
                ", buffs=" + buffs +
                ", itemBuffs=" + itemBuffs +
                ", lottery=" + lottery +
                ", miniEvent=" + miniEvent +
                ", laboratoryDiscount=" + laboratoryDiscount +
                ", hotNewsType='" + hotNewsType + '\'' +
                '}';
        }
    }
}
