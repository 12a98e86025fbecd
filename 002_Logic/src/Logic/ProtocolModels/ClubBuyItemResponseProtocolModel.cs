/*
 * Carries one integer itemPrototypeId as field 1 under key "protoId"; ToString renders it inside
 * braces after the class name.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuyItemResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "protoId", false, false, false, false)]
        public int itemPrototypeId;

        public override string ToString()
        {
            return "ClubBuyItemResponseProtocolModel{itemPrototypeId=" + itemPrototypeId + '}';
        }
    }
}
