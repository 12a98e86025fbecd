/*
 * Sends three strings (the token, message and platform ids) as fields 1 to 3, each with a
 * one-letter key.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GetShareRewardRequestProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "t", true, false, false, false)]
        public string tokenId;
        [ProtoMember(2), DataModelProperty(2, "m", true, false, false, false)]
        public string messageId;
        [DataModelProperty(3, "p", true, false, false, false), ProtoMember(3)]
        public string platformId;

        public override string ToString()
        {
            // Each id prints in quotes, so a request with only tokenId set prints messageId='' and
            // platformId=''.
            return ("GetShareRewardRequestProtocolModel{tokenId='" + this.tokenId + '\'' + ", messageId='" + this.messageId + '\'' + ", platformId='" + this.platformId + '\'' + '}');
        }
    }
}
