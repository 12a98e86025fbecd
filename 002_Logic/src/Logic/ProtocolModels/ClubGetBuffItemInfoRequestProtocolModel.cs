/*
 * Request with non-nullable ints prototypeId and targetItemId plus a nullable promo; it uses the
 * same keys "proto", "target" and "promo" as ClubBuffItemRequestProtocolModel.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class ClubGetBuffItemInfoRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "proto", false, false, false, false)]
        public int prototypeId;

        [ProtoMember(2)]
        [DataModelProperty(2, "target", false, false, false, false)]
        public int targetItemId;

        /// <summary>
        /// promo is bool?, so it can be true, false or null, and ToString prints null as empty.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "promo", true, false, false, false)]
        public bool? promo;

        public override string ToString()
        {
            return "ClubGetBuffItemInfoRequestProtocolModel{prototypeId=" + prototypeId + ", targetItemId=" + targetItemId + ", promo=" + promo + '}';
        }
    }
}
