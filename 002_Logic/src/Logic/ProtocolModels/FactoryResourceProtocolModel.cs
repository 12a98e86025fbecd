/*
 * Pairs a resource id with a count; both are plain ints, so a count that is not sent reads back as
 * 0 after protobuf-net deserialization.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [ProtoContract, DataModel]
    public sealed class FactoryResourceProtocolModel : AbstractData
    {
        [DataModelProperty(1, "rid", false, false, false, false), ProtoMember(1)]
        public int resourceId;
        [DataModelProperty(2, "c", false, false, false, false), ProtoMember(2)]
        public int count;

        public override string ToString()
        {
            return ("FactoryResourceProtocolModel{resourceId=" + this.resourceId + ", count=" + this.count + '}');
        }
    }
}
