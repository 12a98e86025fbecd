/*
 * Request message with two optional integers, type and charType. Both are nullable, so a field
 * left unset stays null instead of reading as zero.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointApplyRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "type", true)]
        [ProtoMember(1)]
        public int? type;
        [DataModelProperty(2, "char", true)]
        [ProtoMember(2)]
        public int? charType;

        public CharPointApplyRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            // Append(object) adds nothing for a null value. An empty request therefore prints as
            // CharPointApplyRequestProtocolModel{type=, charType=}.
            return new StringBuilder()
                .Append("CharPointApplyRequestProtocolModel{type=")
                .Append(type)
                .Append(", charType=")
                .Append(charType)
                .Append('}').ToString();
        }
    }
}
