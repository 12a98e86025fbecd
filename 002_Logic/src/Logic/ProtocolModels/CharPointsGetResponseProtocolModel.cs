/*
 * Response wrapping a list of CharPointDataProtocolModel records under "points". ToString prints
 * the list's type name, not its records, so to see field values you call ToString on each element.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointsGetResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "points")]
        [ProtoMember(1)]
        public List<CharPointDataProtocolModel> points;

        public CharPointsGetResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder().Append("CharPointsGetResponseProtocolModel{points=")
                .Append(points).Append('}').ToString();
        }
    }
}
