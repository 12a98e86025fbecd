/*
 * Returns a list of ItemPrototypeShopProtocolModel items, a list of int bonuses and an integer
 * clubType, fields 1 to 3; clubType is keyed "type".
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubListResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "items", false, false, false, false)]
        public List<ItemPrototypeShopProtocolModel> items;

        /// <summary>
        /// Unlike items, bonuses has the first DataModelProperty flag set, as the nullable fields
        /// in these models do.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "bonuses", true, false, false, false)]
        public List<int> bonuses;

        [ProtoMember(3)]
        [DataModelProperty(3, "type", false, false, false, false)]
        public int clubType;

        public override string ToString()
        {
            return "ClubListResponseProtocolModel{items=" + items + ", bonuses=" + bonuses + ", clubType=" + clubType + '}';
        }
    }
}
