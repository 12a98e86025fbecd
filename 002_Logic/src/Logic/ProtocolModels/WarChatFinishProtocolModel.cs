/*
 * Holds one string, the winner group name, under the key "n". ToString wraps it in single quotes
 * and prints winnerGroupName='' when it is null.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class WarChatFinishProtocolModel : AbstractData
    {
        [DataModelProperty(1, "n")]
        [ProtoMember(1)]
        public string winnerGroupName;

        public WarChatFinishProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("WarChatFinishProtocolModel{winnerGroupName='")
                .Append(winnerGroupName)
                .Append('\'')
                .Append('}').ToString();
        }
    }
}
