/*
 * Sends a list of integer ids plus a request string; protobuf-net writes heroes as repeated field
 * 1, so an empty list and a null list produce the same bytes.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetOnlineStatusRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "heroes", true, false, false, false), ProtoMember(1)]
        public List<int> heroes;
        [ProtoMember(2), DataModelProperty(2, "req", true, false, false, false)]
        public string request;

        public override string ToString()
        {
            return ("GetOnlineStatusRequestProtocolModel{heroes=" + this.heroes + ", request='" + this.request + '\'' + '}');
        }
    }
}
