/*
 * Holds the created group and its emblem as fields 1 and 2.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GroupCreateResponseProtocolModel : AbstractData
    {
        /// <summary>
        /// Unlike the emblem field, this DataModelProperty passes true as its fourth argument.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "group", false, true, false, false)]
        public GroupProtocolModel group;
        [ProtoMember(2), DataModelProperty(2, "emblem", false, false, false, false)]
        public GroupEmblemProtocolModel emblem;

        public override string ToString()
        {
            return ("GroupCreateResponseProtocolModel{group=" + this.group + ", emblem=" + this.emblem + '}');
        }
    }
}
