/*
 * Identifies one removed chat message by its integer messageId and a roomId, protobuf fields 1 and
 * 2 under keys "id" and "room".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatRemoveMessageResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public int messageId;

        [ProtoMember(2)]
        [DataModelProperty(2, "room", false, false, false, false)]
        public int roomId;

        public override string ToString()
        {
            return "ChatRemoveMessageResponseProtocolModel{messageId=" + messageId + ", roomId=" + roomId + '}';
        }
    }
}
