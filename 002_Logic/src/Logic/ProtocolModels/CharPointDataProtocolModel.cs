/*
 * Per-type point record holding integers for type, point total, maximum character value, cost and
 * discount, plus a list of stat values and an optional start level.
 * CharPointsGetResponseProtocolModel carries a list of these records under the key "points".
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "t")]
        [ProtoMember(1)]
        public int type;
        [DataModelProperty(2, "total")]
        [ProtoMember(2)]
        public int pointsTotal;
        [DataModelProperty(3, "max")]
        [ProtoMember(3)]
        public int maxCharValue;
        [DataModelProperty(4, "cost")]
        [ProtoMember(4)]
        public int pointCost;
        [DataModelProperty(5, "stats")]
        [ProtoMember(5)]
        public List<int> stats;
        /// <summary>
        /// startLevel is the only nullable field in this record. Like the nullable fields in the
        /// other messages, its attribute passes true as the third argument.
        /// </summary>
        [DataModelProperty(6, "l", true)]
        [ProtoMember(6)]
        public int? startLevel;
        [DataModelProperty(7, "dc")]
        [ProtoMember(7)]
        public int discount;

        public CharPointDataProtocolModel()
        {
        }

        public override string ToString()
        {
            // stats goes through Append(object), which calls List<int>.ToString. That prints the
            // type name, System.Collections.Generic.List`1[System.Int32], rather than the values,
            // and prints nothing when the list is null.
            return new StringBuilder()
                .Append("CharPointDataProtocolModel{type=")
                .Append(type)
                .Append(", pointsTotal=")
                .Append(pointsTotal)
                .Append(", maxCharValue=")
                .Append(maxCharValue)
                .Append(", pointCost=")
                .Append(pointCost)
                .Append(", stats=")
                .Append(stats)
                .Append(", startLevel=")
                .Append(startLevel)
                .Append(", discount=")
                .Append(discount)
                .Append('}').ToString();
        }
    }
}
