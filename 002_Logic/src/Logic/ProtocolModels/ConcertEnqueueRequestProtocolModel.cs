/*
 * Request with a nullable concertId and a nullable teamId, fields 1 and 2 under keys "concert" and
 * "team"; either may be null, and null prints as empty in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ConcertEnqueueRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "concert", true, false, false, false)]
        public int? concertId;

        [ProtoMember(2)]
        [DataModelProperty(2, "team", true, false, false, false)]
        public int? teamId;

        public override string ToString()
        {
            return "ConcertEnqueueRequestProtocolModel{concertId=" + concertId + ", teamId=" + teamId + '}';
        }
    }
}
