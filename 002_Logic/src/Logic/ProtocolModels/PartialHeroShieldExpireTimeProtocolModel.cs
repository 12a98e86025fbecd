/*
 * Partial response carrying a hero's shield expiry time as an int, protobuf field 20 with
 * DataModel key "l", under DataModel number 53.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(53)]
    public sealed class PartialHeroShieldExpireTimeProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "l")]
        public int shieldExpireTime;

        public override string ToString() {
            return "PartialHeroShieldExpireTimeProtocolModel{" +
                   "shieldExpireTime=" + shieldExpireTime +
                   "} " + base.ToString();
        }
    }
}
