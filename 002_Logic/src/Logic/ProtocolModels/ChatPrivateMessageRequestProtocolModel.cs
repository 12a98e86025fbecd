/*
 * Private message request with two strings: the text under "txt" and the recipient under "to". The
 * recipient is a name string, unlike toId in ChatMessageDataProtocolModel. ToString quotes both
 * strings, so a null one prints as ''.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatPrivateMessageRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "txt")]
        [ProtoMember(1)]
        public string message;
        [DataModelProperty(2, "to")]
        [ProtoMember(2)]
        public string to;

        public ChatPrivateMessageRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatPrivateMessageRequestProtocolModel{message='")
                .Append(message)
                .Append('\'')
                .Append(", to='")
                .Append(to)
                .Append('\'')
                .Append('}').ToString();
        }
    }
}
