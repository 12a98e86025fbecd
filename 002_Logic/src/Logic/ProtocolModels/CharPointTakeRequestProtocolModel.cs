/*
 * Request carrying one optional count. Because count is int?, an unset value stays null rather
 * than zero, and ToString then prints count= with nothing after it.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointTakeRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "count", true)]
        [ProtoMember(1)]
        public int? count;

        public CharPointTakeRequestProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharPointTakeRequestProtocolModel{count=")
                .Append(count)
                .Append('}').ToString();
        }
    }
}
