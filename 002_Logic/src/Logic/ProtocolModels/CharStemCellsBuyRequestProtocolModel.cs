/*
 * Request carrying an optional reals amount as int?. A null value stays distinct from zero, and in
 * that case ToString prints reals= with nothing after it.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharStemCellsBuyRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "reals", true)]
        [ProtoMember(1)]
        public int? reals;

        public CharStemCellsBuyRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharStemCellsBuyRequestProtocolModel{reals=")
                .Append(reals)
                .Append('}').ToString();
        }
    }
}
