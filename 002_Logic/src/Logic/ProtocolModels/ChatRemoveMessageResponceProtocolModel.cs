/*
 * Response naming one message id and one room, both ints. The id uses the key "x", the same key
 * that ChatMessageDataProtocolModel gives its messageId.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatRemoveMessageResponceProtocolModel : AbstractData
    {
        [DataModelProperty(1, "x")]
        [ProtoMember(1)]
        public int messageId;
        [DataModelProperty(2, "room")]
        [ProtoMember(2)]
        public int room;

        public ChatRemoveMessageResponceProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatRemoveMessageResponceProtocolModel{messageId=")
                .Append(messageId)
                .Append(", room=")
                .Append(room).Append('}')
                .ToString();
        }
    }
}
