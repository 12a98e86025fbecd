/*
 * Carries a nullable int lastConcertWinTime in field 1 under key "tm", the key the enqueue and
 * dequeue responses use for serverTime, though those are long? and this is int?.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ConcertEnqueueFailResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "tm", true, false, false, false)]
        public int? lastConcertWinTime;

        public override string ToString()
        {
            return "ConcertEnqueueFailResponseProtocolModel{lastConcertWinTime=" + lastConcertWinTime + '}';
        }
    }
}
