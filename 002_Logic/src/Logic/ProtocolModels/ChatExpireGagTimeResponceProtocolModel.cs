/*
 * Response with an int expireGagTime under "et" and an sbyte userRoomId under "rid". The room id
 * has the same key and type as in ChatComplainRequestProtocolModel, so it cannot exceed 127.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatExpireGagTimeResponceProtocolModel : AbstractData
    {
        [DataModelProperty(1, "et")]
        [ProtoMember(1)]
        public int expireGagTime;
        [DataModelProperty(2, "rid")]
        [ProtoMember(2)]
        public sbyte userRoomId;

        public ChatExpireGagTimeResponceProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatExpireGagTimeResponceProtocolModel{expireGagTime=")
                .Append(expireGagTime)
                .Append(", userRoomId=")
                .Append(userRoomId)
                .Append('}').ToString();
        }
    }
}
