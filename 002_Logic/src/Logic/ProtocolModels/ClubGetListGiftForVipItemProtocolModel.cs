/*
 * One entry of a gift list: heroId, an integer token and an integer expireTime, fields 1 to 3
 * under keys "id", "t" and "et"; ClubGetListGiftForVipResponseProtocolModel holds a list of these.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubGetListGiftForVipItemProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public int heroId;

        [ProtoMember(2)]
        [DataModelProperty(2, "t", false, false, false, false)]
        public int token;

        [ProtoMember(3)]
        [DataModelProperty(3, "et", false, false, false, false)]
        public int expireTime;

        public override string ToString()
        {
            return "ClubGetListGiftForVipItemProtocolModel{heroId=" + heroId + ", token=" + token + ", expireTime=" + expireTime + '}';
        }
    }
}
