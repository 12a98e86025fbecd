/*
 * Groups the per-colour costs, as a list of EquipColorCostProtocolModel, under one equipment type
 * number.
 */
namespace Logic.ProtocolModels
{
    using System.Collections.Generic;
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class EquipCostProtocolModel : AbstractData
    {
        [DataModelProperty(1, "tn", true, false, false, false), ProtoMember(1)]
        public short? equipTypeNum;

        [DataModelProperty(2, "cl", true, false, false, false), ProtoMember(2)]
        public List<EquipColorCostProtocolModel> colors;

        public override string ToString()
        {
            // colors is a List, so ToString prints the list's type name rather than its entries,
            // and a null list prints as nothing.
            return ("EquipCostProtocolModel{equipTypeNum=" + this.equipTypeNum + ", colors=" + this.colors + '}');
        }
    }
}
