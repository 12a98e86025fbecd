/*
 * Asks about one player by the login string in field 1; ToString quotes it, so a null login shows
 * as login=''.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetPlayerExistRequestProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "login", false, false, false, false)]
        public string login;

        public override string ToString()
        {
            return ("GetPlayerExistRequestProtocolModel{login='" + this.login + '\'' + '}');
        }
    }
}
