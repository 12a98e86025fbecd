/*
 * Request with two nullable integers, itemId in field 1 and specialOfferId in field 2 under key
 * "si"; either may be null, and null prints as empty.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuyRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "item", true, false, false, false)]
        public int? itemId;

        [DataModelProperty(2, "si", true, false, false, false)]
        [ProtoMember(2)]
        public int? specialOfferId;

        public override string ToString()
        {
            return "ClubBuyRequestProtocolModel{itemId=" + itemId + ", specialOfferId=" + specialOfferId + '}';
        }
    }
}
