/*
 * Response naming one room as a plain int under the key "room". ToString prints that number, which
 * is 0 when it was never set.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatClearHistoryResponceProtocolModel : AbstractData
    {
        [DataModelProperty(1, "room")]
        [ProtoMember(1)]
        public int room;

        public ChatClearHistoryResponceProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatClearHistoryResponceProtocolModel{room=")
                .Append(room).Append('}')
                .ToString();
        }
    }
}
