/*
 * Message wrapping one AchievementProtocolModel under protobuf field 1 and data-model key
 * "achievement"; ToString embeds that model's own text, or nothing when it is null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class AchievementClaimRewardResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "achievement", false, true, false, false)]
        [ProtoMember(1)]
        public AchievementProtocolModel achievement;

        public override string ToString()
        {
            return "AchievementClaimRewardResponseProtocolModel{" + "achievement=" + achievement + '}';
        }
    }
}
