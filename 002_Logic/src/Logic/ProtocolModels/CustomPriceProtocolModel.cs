/*
 * Holds an optional price in several currencies plus an optional sell price. Each is a nullable
 * int, so a currency that is not set can be told apart from a price of zero.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [ProtoContract, DataModel]
    public sealed class CustomPriceProtocolModel : AbstractData
    {
        /// <summary>
        /// Tags in this class start at 3; numbers 1 and 2 are unused, and each DataModelProperty
        /// number matches its ProtoMember number.
        /// </summary>
        [DataModelProperty(3, "money", true, false, false, false), ProtoMember(3)]
        public int? money;
        [ProtoMember(4), DataModelProperty(4, "stars", true, false, false, false)]
        public int? stars;
        [DataModelProperty(5, "reals", true, false, false, false), ProtoMember(5)]
        public int? reals;
        [DataModelProperty(6, "ads1", true, false, false, false), ProtoMember(6)]
        public int? adScores1;
        [DataModelProperty(7, "ads2", true, false, false, false), ProtoMember(7)]
        public int? adScores2;
        [DataModelProperty(8, "ads3", true, false, false, false), ProtoMember(8)]
        public int? adScores3;
        [ProtoMember(9), DataModelProperty(9, "sell", true, false, false, false)]
        public int? sellPrice;

        public override string ToString()
        {
            // Null amounts print as empty values, so money=, means no money price rather than
            // zero.
            return ("CustomPriceProtocolModel{money=" + this.money + ", stars=" + this.stars + ", reals=" + this.reals + ", adScores1=" + this.adScores1 + ", adScores2=" + this.adScores2 + ", adScores3=" + this.adScores3 + ", sellPrice=" + this.sellPrice + '}');
        }
    }
}
