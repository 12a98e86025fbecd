/*
 * Names a range bounded by a minimum and maximum level. Both bounds are plain Int32 values, so
 * each reads as 0 when not sent.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoEventRangeProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "name", false, false, false, false)]
        public String name;

        /// <summary>
        /// Nothing here checks that minLevel is at most maxLevel, so a pair like 10 and 5 is stored
        /// as given.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "min", false, false, false, false)]
        public Int32 minLevel;

        [ProtoMember(3)]
        [DataModelProperty(3, "max", false, false, false, false)]
        public Int32 maxLevel;

        /// <summary>
        /// The name is quoted with single quotes, and a null name prints as ''.
        /// </summary>
        public override string ToString() {
            return "PromoEventRangeProtocolModel{" +
                "name='" + name + '\'' +
                ", minLevel=" + minLevel +
                ", maxLevel=" + maxLevel +
                '}';
        }
    }
}
