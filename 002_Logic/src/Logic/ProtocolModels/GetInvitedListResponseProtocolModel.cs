/*
 * Carries the invited value as one string in field 1 under the key "invited", not as a list.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetInvitedListResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "invited", true, false, false, false)]
        public string invited;

        public override string ToString()
        {
            return ("GetInvitedListResponseProtocolModel{invited='" + this.invited + '\'' + '}');
        }
    }
}
