/*
 * Price entry pairing a type with an integer cost and discount, all plain ints under short keys.
 * CharPointPriceResponseProtocolModel holds a list of these entries, and ToString prints each of
 * the three numbers.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointPriceProtocolModel : AbstractData
    {
        [DataModelProperty(1, "t")]
        [ProtoMember(1)]
        public int type;
        [DataModelProperty(2, "cost")]
        [ProtoMember(2)]
        public int cost;
        [DataModelProperty(3, "dc")]
        [ProtoMember(3)]
        public int discount;

        public CharPointPriceProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharPointPriceProtocolModel{type=")
                .Append(type)
                .Append(", cost=")
                .Append(cost)
                .Append(", discount=")
                .Append(discount)
                .Append('}').ToString();
        }
    }
}
