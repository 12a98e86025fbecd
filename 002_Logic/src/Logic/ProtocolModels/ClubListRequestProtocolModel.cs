/*
 * Request with one nullable integer type in field 1; when type is null, ToString prints type= with
 * no value.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubListRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "type", true, false, false, false)]
        public int? type;

        public override string ToString()
        {
            return "ClubListRequestProtocolModel{type=" + type + '}';
        }
    }
}
