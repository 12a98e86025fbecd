/*
 * Carries a single platform string in field 1 under key "platform"; ToString prints it in quotes,
 * empty when null.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class OriginalPlatformDataProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "platform", false, false, false, false)]
        public string platform;

        public override string ToString()
        {
            return ("OriginalPlatformDataProtocolModel{platform='" + this.platform + '\'' + '}');
        }
    }
}
