/*
 * Gives the cost of one equipment colour in money, stars and reals with an optional discount;
 * EquipCostProtocolModel keeps a list of these.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [ProtoContract, DataModel]
    public sealed class EquipColorCostProtocolModel : AbstractData
    {
        /// <summary>
        /// The colour is a nullable sbyte, so it holds -128 to 127 or null, and protobuf-net writes
        /// tag 1 only when it has a value.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "cl", true, false, false, false)]
        public sbyte? color;
        [DataModelProperty(2, "mc", true, false, false, false), ProtoMember(2)]
        public int? moneyCost;
        [ProtoMember(3), DataModelProperty(3, "sc", true, false, false, false)]
        public int? starsCost;
        [DataModelProperty(4, "rc", true, false, false, false), ProtoMember(4)]
        public int? realsCost;
        [DataModelProperty(5, "d", true, false, false, false), ProtoMember(5)]
        public int? discount;

        public override string ToString()
        {
            return ("EquipColorCostProtocolModel{color=" + this.color + ", moneyCost=" + this.moneyCost + ", starsCost=" + this.starsCost + ", realsCost=" + this.realsCost + ", discount=" + this.discount + '}');
        }
    }
}
