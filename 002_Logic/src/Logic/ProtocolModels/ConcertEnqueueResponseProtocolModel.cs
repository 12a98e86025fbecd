/*
 * Same layout as ConcertDequeueResponseProtocolModel: a ConcertShortProtocolModel in field 1 and a
 * nullable long serverTime in field 2 under key "tm"; the swapped attribute order on serverTime
 * has no effect.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ConcertEnqueueResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "concert", true, true, false, false)]
        public ConcertShortProtocolModel concert;

        [DataModelProperty(2, "tm", true, false, false, false)]
        [ProtoMember(2)]
        public long? serverTime;

        public override string ToString()
        {
            return "ConcertEnqueueResponseProtocolModel{concert=" + concert + ", serverTime=" + serverTime + '}';
        }
    }
}
