/*
 * Message with a single integer attackTime, sent as protobuf field 1 and under data-model key
 * "atm".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class AtomicAccelerateDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "atm", false, false, false, false)]
        [ProtoMember(1)]
        public int attackTime;

        public override string ToString()
        {
            return "AtomicAccelerateDataProtocolModel{" + "attackTime=" + attackTime + '}';
        }
    }
}
