/*
 * Response message made of eight plain integers: the type and charType, then point totals, a
 * maximum, a value, two costs and a discount. None of the fields is nullable, so a receiver reads
 * zero for any field that was never set. Each ProtoMember number equals its DataModelProperty
 * index. Protobuf identifies fields by number, so existing numbers have to stay as they are.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointApplyResponseProtocolModel : AbstractData
    {
        /// <summary>
        /// The keys here are short ("t", "pt"). The apply request uses "type" and "char" for the
        /// matching values, so code reading both messages cannot rely on one set of keys.
        /// </summary>
        [DataModelProperty(1, "t")]
        [ProtoMember(1)]
        public int type;
        [DataModelProperty(2, "pt")]
        [ProtoMember(2)]
        public int charType;
        [DataModelProperty(3, "total")]
        [ProtoMember(3)]
        public int pointsTotal;
        [DataModelProperty(4, "max")]
        [ProtoMember(4)]
        public int pointsMax;
        [DataModelProperty(5, "pv")]
        [ProtoMember(5)]
        public int pointsValue;
        [DataModelProperty(6, "cost")]
        [ProtoMember(6)]
        public int pointCost;
        [DataModelProperty(7, "pbc")]
        [ProtoMember(7)]
        public int pointsBuyCost;
        [DataModelProperty(8, "dc")]
        [ProtoMember(8)]
        public int discount;

        public CharPointApplyResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            // Every field is a plain int, so each label is always followed by a number, which is 0
            // for a field never assigned.
            return new StringBuilder()
                .Append("CharPointApplyResponseProtocolModel{type=")
                .Append(type)
                .Append(", charType=")
                .Append(charType)
                .Append(", pointsTotal=")
                .Append(pointsTotal)
                .Append(", pointsMax=")
                .Append(pointsMax)
                .Append(", pointsValue=")
                .Append(pointsValue)
                .Append(", pointCost=")
                .Append(pointCost)
                .Append(", pointsBuyCost=")
                .Append(pointsBuyCost)
                .Append(", discount=")
                .Append(discount)
                .Append('}').ToString();
        }
    }
}
