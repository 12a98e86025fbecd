/*
 * Request holding only an sbyte field, dummy, at number 1 under the key "d". ToString builds its
 * text in one chained expression.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointsGetRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "d")]
        [ProtoMember(1)]
        public sbyte dummy;

        public CharPointsGetRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder().Append("CharPointsGetRequestProtocolModel{dummy=")
                .Append(dummy).Append('}').ToString();
        }
    }
}
