/*
 * Carries the room list as ChatRoomProtocolModel entries in protobuf field 1, key "rooms";
 * ToString shows the list's type name, not its rooms.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatGetRoomsListResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "rooms", false, false, false, false)]
        public List<ChatRoomProtocolModel> rooms;

        public override string ToString()
        {
            return "ChatGetRoomsListResponseProtocolModel{rooms=" + rooms + '}';
        }
    }
}
