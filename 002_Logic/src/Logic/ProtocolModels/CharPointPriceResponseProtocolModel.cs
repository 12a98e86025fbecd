/*
 * Wraps a list of CharPointPriceProtocolModel entries under the key "points", while the field
 * itself is named prices. ToString appends the list object, so it shows the List type name rather
 * than each entry.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointPriceResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "points")]
        [ProtoMember(1)]
        public List<CharPointPriceProtocolModel> prices;

        public CharPointPriceResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharPointPriceResponseProtocolModel{prices=")
                .Append(prices).Append('}')
                .ToString();
        }
    }
}
