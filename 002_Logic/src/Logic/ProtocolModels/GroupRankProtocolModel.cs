/*
 * Defines one group rank by an id, a name and a 16-bit policy mask; GroupProtocolModel keeps a
 * list of these in ranks.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [ProtoContract, DataModel]
    public sealed class GroupRankProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
        public int id;
        [DataModelProperty(2, "name", false, false, false, false), ProtoMember(2)]
        public string name;
        /// <summary>
        /// policyMask is a plain short here, so an unset value reads back as 0, while
        /// GroupProtocolModel.rankPolicy is nullable.
        /// </summary>
        [ProtoMember(3), DataModelProperty(3, "policy", false, false, false, false)]
        public short policyMask;

        public override string ToString()
        {
            return ("GroupRankProtocolModel{id=" + this.id + ", name='" + this.name + '\'' + ", policyMask=" + this.policyMask + '}');
        }
    }
}
