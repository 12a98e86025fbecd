/*
 * Carries an itemPrototypeId with a nullable bool extend, fields 1 and 2; a null extend prints as
 * extend= with nothing after it.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuyAccountResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "protoId", false, false, false, false)]
        public int itemPrototypeId;

        [ProtoMember(2)]
        [DataModelProperty(2, "extend", true, false, false, false)]
        public bool? extend;

        public override string ToString()
        {
            return "ClubBuyAccountResponseProtocolModel{itemPrototypeId=" + itemPrototypeId + ", extend=" + extend + '}';
        }
    }
}
