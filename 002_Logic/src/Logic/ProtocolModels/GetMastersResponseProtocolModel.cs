/*
 * Holds a list of MasterDataProtocolModel entries as repeated field 1; ToString prints the List
 * type name, not the entries.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetMastersResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "masters", false, false, false, false)]
        public List<MasterDataProtocolModel> masters;

        public override string ToString()
        {
            return ("GetMastersResponseProtocolModel{masters=" + this.masters + '}');
        }
    }
}
