/*
 * Describes one entry with an int id, a name string and a cost; GetMastersResponseProtocolModel
 * carries a list of these.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class MasterDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
        public int id;
        [DataModelProperty(2, "name", false, false, false, false), ProtoMember(2)]
        public string name;
        /// <summary>
        /// Held as sbyte, so cost is limited to -128 to 127.
        /// </summary>
        [ProtoMember(3), DataModelProperty(3, "cost", false, false, false, false)]
        public sbyte cost;

        public override string ToString()
        {
            return ("MasterDataProtocolModel{id=" + this.id + ", name='" + this.name + '\'' + ", cost=" + this.cost + '}');
        }
    }
}
