/*
 * Request with two ints: lastMessageId under the key "id" and userRoomId under "ur". Neither field
 * is nullable, so a receiver sees zero for either one left unset.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatHistoryRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id")]
        [ProtoMember(1)]
        public int lastMessageId;
        [DataModelProperty(2, "ur")]
        [ProtoMember(2)]
        public int userRoomId;

        public ChatHistoryRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatHistoryRequestProtocolModel{lastMessageId=")
                .Append(lastMessageId)
                .Append(", userRoomId=")
                .Append(userRoomId)
                .Append('}').ToString();
        }
    }
}
