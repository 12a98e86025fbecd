/*
 * Returns heroId, heroName and token as fields 1, 2 and 3; token keeps key "t" as in the send
 * request but moves from field 2 there to field 3 here.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubSendGiftForVipResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public int heroId;

        [ProtoMember(2)]
        [DataModelProperty(2, "n", false, false, false, false)]
        public string heroName;

        [ProtoMember(3)]
        [DataModelProperty(3, "t", false, false, false, false)]
        public int token;

        public override string ToString()
        {
            return "ClubSendGiftForVipResponseProtocolModel{heroId=" + heroId + ", heroName='" + heroName + '\'' + ", token=" + token + '}';
        }
    }
}
