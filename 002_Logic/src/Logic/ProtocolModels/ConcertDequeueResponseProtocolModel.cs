/*
 * Returns a ConcertShortProtocolModel in field 1 and a nullable long serverTime in field 2 keyed
 * "tm"; ToString embeds the concert's own ToString and prints null members as empty.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ConcertDequeueResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "concert", true, true, false, false)]
        public ConcertShortProtocolModel concert;

        [ProtoMember(2)]
        [DataModelProperty(2, "tm", true, false, false, false)]
        public long? serverTime;

        public override string ToString()
        {
            return "ConcertDequeueResponseProtocolModel{concert=" + concert + ", serverTime=" + serverTime + '}';
        }
    }
}
