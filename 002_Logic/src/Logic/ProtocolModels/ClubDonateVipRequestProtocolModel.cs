/*
 * Carries one integer heroId as protobuf field 1 under the key "heroId"; ToString renders it in
 * braces.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubDonateVipRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "heroId", false, false, false, false)]
        public int heroId;

        public override string ToString()
        {
            return "ClubDonateVipRequestProtocolModel{heroId=" + heroId + '}';
        }
    }
}
