/*
 * Message holding one integer id, read by protobuf as field 1 and by the data-model layer under
 * the key "id"; ToString prints that id.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class AchievementClaimRewardRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, false, false)]
        [ProtoMember(1)]
        public int id;

        public override string ToString()
        {
            return "AchievementClaimRewardRequestProtocolModel{" + "id=" + id + '}';
        }
    }
}
