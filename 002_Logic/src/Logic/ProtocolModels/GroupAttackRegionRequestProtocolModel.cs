/*
 * Sends one nullable region id as field 1; its DataModelProperty passes an extra string argument
 * "0" that the response's fields lack.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GroupAttackRegionRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "rid", true, false, false, false, "0"), ProtoMember(1)]
        public int? regionId;

        public override string ToString()
        {
            return ("GroupAttackRegionRequestProtocolModel{regionId=" + this.regionId + '}');
        }
    }
}
