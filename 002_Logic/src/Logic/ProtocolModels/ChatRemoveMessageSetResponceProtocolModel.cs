/*
 * Response naming a sender and a room. sender uses the key "n" with the nullable flag, as in
 * ChatMessageDataProtocolModel, while room is a plain int. ToString prints a null sender as
 * sender=''.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatRemoveMessageSetResponceProtocolModel : AbstractData
    {
        [DataModelProperty(1, "n", true)]
        [ProtoMember(1)]
        public string sender;
        [DataModelProperty(2, "room")]
        [ProtoMember(2)]
        public int room;

        public ChatRemoveMessageSetResponceProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatRemoveMessageSetResponceProtocolModel{sender='")
                .Append(sender)
                .Append('\'')
                .Append(", room=")
                .Append(room).Append('}')
                .ToString();
        }
    }
}
