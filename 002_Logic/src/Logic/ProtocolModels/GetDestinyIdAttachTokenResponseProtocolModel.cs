/*
 * Wraps a single DestinyIdDataProtocolModel; ToString embeds that model's own ToString text, or
 * nothing when data is null.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetDestinyIdAttachTokenResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "data", false, false, false, false), ProtoMember(1)]
        public DestinyIdDataProtocolModel data;

        public override string ToString()
        {
            return ("GetDestinyIdAttachTokenResponseProtocolModel{data=" + this.data + '}');
        }
    }
}
