/*
 * Three-field record of a member id, a member name and a buyer name under the keys "id", "n" and
 * "b". The names are strings, so ToString quotes them and shows null as ''. memberId is a plain
 * int and prints 0 when unset.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class WarChatBuySupportProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id")]
        [ProtoMember(1)]
        public int memberId;
        [DataModelProperty(2, "n")]
        [ProtoMember(2)]
        public string memberName;
        [DataModelProperty(3, "b")]
        [ProtoMember(3)]
        public string buyerName;
        public WarChatBuySupportProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("WarChatBuySupportProtocolModel{memberId=")
                .Append(memberId)
                .Append(", memberName='")
                .Append(memberName)
                .Append('\'')
                .Append(", buyerName='")
                .Append(buyerName)
                .Append('\'')
                .Append('}').ToString();
        }
    }
}
