/*
 * Request naming a heroId and an integer token, fields 1 and 2 under keys "id" and "t", the same
 * keys the gift-list item uses for these values.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubSendGiftForVipRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public int heroId;

        [ProtoMember(2)]
        [DataModelProperty(2, "t", false, false, false, false)]
        public int token;

        public override string ToString()
        {
            return "ClubSendGiftForVipRequestProtocolModel{heroId=" + heroId + ", token=" + token + '}';
        }
    }
}
