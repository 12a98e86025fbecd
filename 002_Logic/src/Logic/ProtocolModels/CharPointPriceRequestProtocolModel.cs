/*
 * Request whose only content is one sbyte field, dummy, at number 1 under the key "d". ToString
 * prints it as a number, which is 0 unless something sets it.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointPriceRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "d")]
        [ProtoMember(1)]
        public sbyte dummy;

        public CharPointPriceRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharPointPriceRequestProtocolModel{dummy=")
                .Append(dummy).Append('}')
                .ToString();
        }
    }
}
