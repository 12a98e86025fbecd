/*
 * Wraps one ItemProtocolModel as field 1 under key "itm"; ToString splices in that item's own
 * text.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetLastLoginRewardResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "itm", true, false, false, false)]
        public ItemProtocolModel item;

        public override string ToString()
        {
            return ("GetLastLoginRewardResponseProtocolModel{item=" + this.item + '}');
        }
    }
}
