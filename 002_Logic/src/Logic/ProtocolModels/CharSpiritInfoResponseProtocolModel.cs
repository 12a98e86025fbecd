/*
 * Response holding one nested SpiritProtocolModel. Its attribute passes true as the fourth
 * argument, as the other nested-model field in these messages also does. ToString uses the nested
 * object's own ToString and adds nothing when it is null.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharSpiritInfoResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "spirit", false, true)]
        [ProtoMember(1)]
        public SpiritProtocolModel spirit;

        public CharSpiritInfoResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharSpiritInfoResponseProtocolModel{spirit=")
                .Append(spirit).Append('}')
                .ToString();
        }
    }
}
