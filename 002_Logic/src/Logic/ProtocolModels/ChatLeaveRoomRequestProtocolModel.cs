/*
 * Request with one int userRoomId under "ur", the same key and type used by the join, history and
 * message requests.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatLeaveRoomRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "ur")]
        [ProtoMember(1)]
        public int userRoomId;

        public ChatLeaveRoomRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatLeaveRoomRequestProtocolModel{userRoomId=")
                .Append(userRoomId).Append('}')
                .ToString();
        }
    }
}
