/*
 * Pairs a token string with a PrizeProtocolModel under protobuf-net fields 1 and 2; ToString
 * quotes the token and inlines the prize's text, printing nothing for a null prize.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetForwardTokenResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "token", false, false, false, false)]
        public string token;
        [DataModelProperty(2, "prize", false, false, false, false), ProtoMember(2)]
        public PrizeProtocolModel prize;

        public override string ToString()
        {
            return ("GetForwardTokenResponseProtocolModel{token='" + this.token + '\'' + ", prize=" + this.prize + '}');
        }
    }
}
