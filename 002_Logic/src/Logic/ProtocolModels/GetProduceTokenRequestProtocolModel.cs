/*
 * Sends one token id string as field 1, keyed by the single letter "t"; ToString shows it in
 * quotes.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GetProduceTokenRequestProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "t", true, false, false, false)]
        public string tokenId;

        public override string ToString()
        {
            return ("GetProduceTokenRequestProtocolModel{tokenId='" + this.tokenId + '\'' + '}');
        }
    }
}
