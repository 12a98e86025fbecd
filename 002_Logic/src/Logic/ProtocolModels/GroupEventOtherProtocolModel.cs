/*
 * Is the other-event variant of GroupEventDataProtocolModel under ProtoInclude tag 0x3ec (1004),
 * wrapping one EventOtherProtocolModel; ToString appends the base's text.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel(4), ProtoContract]
    public sealed class GroupEventOtherProtocolModel : GroupEventDataProtocolModel
    {
        [ProtoMember(10), DataModelProperty(10, "element", false, true, false, false)]
        public EventOtherProtocolModel eventElement;

        public override string ToString()
        {
            return ("GroupEventOtherProtocolModel{eventElement=" + this.eventElement + "} " + base.ToString());
        }
    }
}
