/*
 * Returns a nullable itemPrototypeId and a nullable itemId, fields 1 and 2; either can be null
 * independently, and each null prints as empty in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubUseResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "protoId", true, false, false, false)]
        public int? itemPrototypeId;

        [ProtoMember(2)]
        [DataModelProperty(2, "id", true, false, false, false)]
        public int? itemId;

        public override string ToString()
        {
            return "ClubUseResponseProtocolModel{itemPrototypeId=" + itemPrototypeId + ", itemId=" + itemId + '}';
        }
    }
}
