/*
 * Response wrapping a single ChatHistoryDataProtocolModel, whose attribute passes true as the
 * fourth argument. ToString calls that object's ToString, so the room shows but the message list
 * still prints as a type name.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatHistoryResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "history", false, true)]
        [ProtoMember(1)]
        public ChatHistoryDataProtocolModel history;

        public ChatHistoryResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatHistoryResponseProtocolModel{history=")
                .Append(history).Append('}').ToString();
        }
    }
}
