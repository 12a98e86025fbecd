/*
 * Holds one string, data, under the key "d". ToString wraps it in single quotes, so a null value
 * prints as data='' and looks the same as an empty string.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatBlackListProtocolModel : AbstractData
    {
        [DataModelProperty(1, "d")]
        [ProtoMember(1)]
        public string data;

        public ChatBlackListProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatBlackListProtocolModel{data='")
                .Append(data).Append('\'')
                .Append('}').ToString();
        }
    }
}
