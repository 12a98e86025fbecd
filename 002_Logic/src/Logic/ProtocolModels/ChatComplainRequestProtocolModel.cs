/*
 * Request with a message id as an int and a user room id as an sbyte under "rid". The sbyte room
 * id can only hold -128 to 127, a narrower range than the int userRoomId used by the join, leave
 * and history requests.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatComplainRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "mid")]
        [ProtoMember(1)]
        public int messageId;
        [DataModelProperty(2, "rid")]
        [ProtoMember(2)]
        public sbyte userRoomId;

        public ChatComplainRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatComplainRequestProtocolModel{messageId=")
                .Append(messageId)
                .Append(", userRoomId=")
                .Append(userRoomId)
                .Append('}').ToString();
        }
    }
}
