/*
 * Wraps a single UseResultProtocolModel in field 1; ToString embeds that object's own ToString, or
 * nothing if it is null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuffItemResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "useResult", true, true, false, false)]
        public UseResultProtocolModel useResult;

        public override string ToString()
        {
            return "ClubBuffItemResponseProtocolModel{useResult=" + useResult + '}';
        }
    }
}
