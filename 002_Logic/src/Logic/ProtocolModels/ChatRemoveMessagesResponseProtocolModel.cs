/*
 * Lists several message ids as a repeated int field 1, with a single roomId in field 2 under key
 * "room".
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatRemoveMessagesResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "ids", false, false, false, false)]
        public List<int> messageIds;

        [ProtoMember(2)]
        [DataModelProperty(2, "room", false, false, false, false)]
        public int roomId;

        public override string ToString()
        {
            // messageIds prints as the List<int> type name, so the ids themselves are not shown.
            return "ChatRemoveMessagesResponseProtocolModel{messageIds=" + messageIds + ", roomId=" + roomId + '}';
        }
    }
}
