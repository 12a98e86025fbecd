/*
 * Request with integers itemDbId and targetItemId, which always hold a value, and nullable itemId
 * and promo, which may be null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuffItemRequestProtocolModel : AbstractData
    {
        /// <summary>
        /// itemDbId maps to the key "proto", not "id".
        /// </summary>
        [ProtoMember(1)]
        [DataModelProperty(1, "proto", false, false, false, false)]
        public int itemDbId;

        /// <summary>
        /// Here DataModelProperty's first flag is true only on the nullable fields, itemId and
        /// promo.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "item", true, false, false, false)]
        public int? itemId;

        [ProtoMember(3)]
        [DataModelProperty(3, "target", false, false, false, false)]
        public int targetItemId;

        [ProtoMember(4)]
        [DataModelProperty(4, "promo", true, false, false, false)]
        public bool? promo;

        public override string ToString()
        {
            return "ClubBuffItemRequestProtocolModel{itemDbId=" + itemDbId + ", itemId=" + itemId + ", targetItemId=" + targetItemId + ", promo=" + promo + '}';
        }
    }
}
