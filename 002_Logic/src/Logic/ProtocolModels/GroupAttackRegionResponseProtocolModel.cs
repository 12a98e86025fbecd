/*
 * Holds a type string along with an optional region id and lease time.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GroupAttackRegionResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "type", false, false, false, false), ProtoMember(1)]
        public string type;
        /// <summary>
        /// Held as sbyte, so only ids from -128 to 127 fit, while the request sends regionId as a
        /// nullable int.
        /// </summary>
        [ProtoMember(2), DataModelProperty(2, "mapid", true, false, false, false)]
        public sbyte? regionId;
        [ProtoMember(3), DataModelProperty(3, "mapls", true, false, false, false)]
        public int? regionLeaseTime;

        public override string ToString()
        {
            return ("GroupAttackRegionResponseProtocolModel{type='" + this.type + '\'' + ", regionId=" + this.regionId + ", regionLeaseTime=" + this.regionLeaseTime + '}');
        }
    }
}
