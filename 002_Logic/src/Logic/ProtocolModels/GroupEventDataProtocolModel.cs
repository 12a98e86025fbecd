/*
 * Is the base of the group event messages; the ProtoInclude tags 0x3e9, 0x3ea and 0x3ec (1001,
 * 1002, 1004) select the fight, concert or other subtype on the wire.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract, ProtoInclude(0x3ea, typeof(GroupEventConcertProtocolModel)), ProtoInclude(0x3ec, typeof(GroupEventOtherProtocolModel)), ProtoInclude(0x3e9, typeof(GroupEventFightProtocolModel))]
    public class GroupEventDataProtocolModel : AbstractData
    {
        /// <summary>
        /// This is the only DataModelProperty shown that passes true as its sixth argument.
        /// </summary>
        [DataModelProperty(1, "type", false, false, false, true), ProtoMember(1)]
        public int type;

        public override string ToString()
        {
            return ("GroupEventDataProtocolModel{type=" + this.type + '}');
        }
    }
}
