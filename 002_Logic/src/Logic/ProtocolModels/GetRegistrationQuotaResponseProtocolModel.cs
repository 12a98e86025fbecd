/*
 * Holds one non-nullable bool in field 1; an absent field deserializes as false, the same as an
 * explicit false.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetRegistrationQuotaResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "quota", false, false, false, false), ProtoMember(1)]
        public bool quota;

        public override string ToString()
        {
            return ("GetRegistrationQuotaResponseProtocolModel{quota=" + this.quota + '}');
        }
    }
}
