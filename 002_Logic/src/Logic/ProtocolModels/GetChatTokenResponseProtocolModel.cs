/*
 * Holds one chat token string, sent as protobuf-net field 1 and keyed "chtkn" for
 * DataModelProperty; ToString wraps it in quotes.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetChatTokenResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "chtkn", false, false, false, false)]
        public string token;

        public override string ToString()
        {
            return ("GetChatTokenResponseProtocolModel{token='" + this.token + '\'' + '}');
        }
    }
}
