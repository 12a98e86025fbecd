/*
 * Groups a room number with its list of ChatMessageDataProtocolModel entries, and
 * ChatHistoryResponseProtocolModel nests one of these. In ToString the room prints as a number,
 * but the list prints as its type name rather than as the messages.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatHistoryDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "room")]
        [ProtoMember(1)]
        public int room;
        [DataModelProperty(2, "history")]
        [ProtoMember(2)]
        public List<ChatMessageDataProtocolModel> history;

        public ChatHistoryDataProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatHistoryDataProtocolModel{room=")
                .Append(room)
                .Append(", history=")
                .Append(history)
                .Append('}').ToString();
        }
    }
}
