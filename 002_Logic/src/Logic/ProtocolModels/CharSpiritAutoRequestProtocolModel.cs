/*
 * Request with one optional day count. After the nullable flag, its attribute passes four more
 * arguments ending in the text "1". When days is null, ToString prints days= with nothing after
 * it.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharSpiritAutoRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "days", true, false, false, false, "1")]
        [ProtoMember(1)]
        public int? days;

        public CharSpiritAutoRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharSpiritAutoRequestProtocolModel{days=")
                .Append(days)
                .Append('}').ToString();
        }
    }
}
