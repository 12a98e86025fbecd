/*
 * Lists the prize parts given to a concert winner. Every field is a nullable int, so a part that
 * is not awarded stays null and protobuf-net does not write its tag, instead of it being sent as
 * zero. ConcertWinnerProtocolModel holds one of these in its prize field.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class ConcertWinnerPrizeProtocolModel : AbstractData
    {
        [DataModelProperty(1, "money", true, false, false, false), ProtoMember(1)]
        public int? money;
        [DataModelProperty(2, "stars", true, false, false, false), ProtoMember(2)]
        public int? stars;
        [ProtoMember(3), DataModelProperty(3, "fame", true, false, false, false)]
        public int? fame;
        [ProtoMember(4), DataModelProperty(4, "exp", true, false, false, false)]
        public int? exp;
        [ProtoMember(5), DataModelProperty(5, "ads1", true, false, false, false)]
        public int? adScores1;
        /// <summary>
        /// itemDBId and itemLevel are separate nullable fields, so each can be set or null
        /// independently of the other.
        /// </summary>
        [ProtoMember(6), DataModelProperty(6, "itm", true, false, false, false)]
        public int? itemDBId;
        [DataModelProperty(7, "il", true, false, false, false), ProtoMember(7)]
        public int? itemLevel;

        public override string ToString()
        {
            // A part that is null prints as an empty value, for example money= followed directly
            // by a comma.
            return ("ConcertWinnerPrizeProtocolModel{money=" + this.money + ", stars=" + this.stars + ", fame=" + this.fame + ", exp=" + this.exp + ", adScores1=" + this.adScores1 + ", itemDBId=" + this.itemDBId + ", itemLevel=" + this.itemLevel + '}');
        }
    }
}
