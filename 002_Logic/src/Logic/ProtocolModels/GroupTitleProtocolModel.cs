/*
 * Defines one group title by an id, a merit value and a 16-bit policy mask; GroupProtocolModel
 * keeps a list of these in titles.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class GroupTitleProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
        public int id;
        /// <summary>
        /// merit is a plain int here, so an unset value reads back as 0, while
        /// GroupProtocolModel.merit is nullable.
        /// </summary>
        [ProtoMember(2), DataModelProperty(2, "merit", false, false, false, false)]
        public int merit;
        [ProtoMember(3), DataModelProperty(3, "policy", false, false, false, false)]
        public short policyMask;

        public override string ToString()
        {
            return ("GroupTitleProtocolModel{id=" + this.id + ", merit=" + this.merit + ", policyMask=" + this.policyMask + '}');
        }
    }
}
