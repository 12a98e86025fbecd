/*
 * Request with one nullable concertId in field 1 under key "concert"; a null concertId prints as
 * concertId= in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ConcertDequeueRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "concert", true, false, false, false)]
        public int? concertId;

        public override string ToString()
        {
            return "ConcertDequeueRequestProtocolModel{concertId=" + concertId + '}';
        }
    }
}
