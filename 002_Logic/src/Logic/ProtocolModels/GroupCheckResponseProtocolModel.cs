/*
 * Holds one bool in field 1; an absent field deserializes as false, indistinguishable from an
 * explicit false.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GroupCheckResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "enable", false, false, false, false)]
        public bool enable;

        public override string ToString()
        {
            return ("GroupCheckResponseProtocolModel{enable=" + this.enable + '}');
        }
    }
}
