/*
 * Request giving a user room id as an int under "ur" and a language as a string under "lng".
 * ToString puts the language in single quotes, so a null language prints as language=''.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatJoinRoomRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "ur")]
        [ProtoMember(1)]
        public int userRoomId;
        [DataModelProperty(2, "lng")]
        [ProtoMember(2)]
        public string language;

        public ChatJoinRoomRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatJoinRoomRequestProtocolModel{userRoomId=")
                .Append(userRoomId)
                .Append(", language='")
                .Append(language)
                .Append('\'')
                .Append('}').ToString();
        }
    }
}
