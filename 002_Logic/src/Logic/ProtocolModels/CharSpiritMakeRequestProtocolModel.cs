/*
 * Request whose only content is one sbyte field, dummy, under the key "d". ToString prints that
 * number, which is 0 unless it is set.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharSpiritMakeRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "d")]
        [ProtoMember(1)]
        public sbyte dummy;

        public CharSpiritMakeRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharSpiritMakeRequestProtocolModel{dummy=")
                .Append(dummy).Append('}')
                .ToString();
        }
    }
}
