/*
 * Returns a heroId with accountUntil, a long in field 2 under key "until"; it is the only 64-bit
 * value here, so it can exceed int range.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubDonateVipResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "heroId", false, false, false, false)]
        public int heroId;

        [ProtoMember(2)]
        [DataModelProperty(2, "until", false, false, false, false)]
        public long accountUntil;

        public override string ToString()
        {
            return "ClubDonateVipResponseProtocolModel{heroId=" + heroId + ", accountUntil=" + accountUntil + '}';
        }
    }
}
