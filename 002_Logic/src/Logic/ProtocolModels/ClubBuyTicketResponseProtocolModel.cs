/*
 * Carries one itemPrototypeId as field 1, key "protoId", matching ClubBuyItemResponseProtocolModel
 * field for field; the attribute order on the field has no effect.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuyTicketResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "protoId", false, false, false, false)]
        [ProtoMember(1)]
        public int itemPrototypeId;

        public override string ToString()
        {
            return "ClubBuyTicketResponseProtocolModel{itemPrototypeId=" + itemPrototypeId + '}';
        }
    }
}
