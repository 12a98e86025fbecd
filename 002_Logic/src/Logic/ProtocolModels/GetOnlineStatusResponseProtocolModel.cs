/*
 * Holds OnlineStatusProtocolModel entries in field 1, and uses the same field number 2 and key
 * "req" for the request string as GetOnlineStatusRequestProtocolModel does.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetOnlineStatusResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "status", true, false, false, false), ProtoMember(1)]
        public List<OnlineStatusProtocolModel> statuses;
        [ProtoMember(2), DataModelProperty(2, "req", true, false, false, false)]
        public string request;

        public override string ToString()
        {
            return ("GetOnlineStatusResponseProtocolModel{statuses=" + this.statuses + ", request='" + this.request + '\'' + '}');
        }
    }
}
