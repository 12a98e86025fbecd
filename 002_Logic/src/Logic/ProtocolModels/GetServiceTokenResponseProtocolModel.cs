/*
 * Holds one service token string in field 1 under key "token"; ToString wraps it in single quotes.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetServiceTokenResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "token", false, false, false, false)]
        public string token;

        public override string ToString()
        {
            return ("GetServiceTokenResponseProtocolModel{token='" + this.token + '\'' + '}');
        }
    }
}
