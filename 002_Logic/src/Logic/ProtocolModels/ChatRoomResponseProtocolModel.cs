/*
 * Carries one integer userRoomId as protobuf field 1 under the short key "ur"; ToString renders it
 * in braces.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class ChatRoomResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "ur", false, false, false, false)]
        public int userRoomId;

        public override string ToString()
        {
            return "ChatRoomResponseProtocolModel{userRoomId=" + userRoomId + '}';
        }
    }
}
