/*
 * Request to post a message, with the text under "txt", an int userRoomId under "ur" and an
 * optional battleId under "bid". Only battleId is nullable, so it can be left null while the room
 * id always carries a number. ChatMessageDataProtocolModel uses the same key "bid" for battleId.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatMessageRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "txt")]
        [ProtoMember(1)]
        public string message;
        [DataModelProperty(2, "ur")]
        [ProtoMember(2)]
        public int userRoomId;
        [DataModelProperty(3, "bid", true)]
        [ProtoMember(3)]
        public int? battleId;

        public ChatMessageRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatMessageRequestProtocolModel{message='")
                .Append(message)
                .Append('\'')
                .Append(", userRoomId=")
                .Append(userRoomId)
                .Append(", battleId=")
                .Append(battleId)
                .Append('}').ToString();
        }
    }
}
