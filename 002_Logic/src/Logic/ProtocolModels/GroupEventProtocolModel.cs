/*
 * Wraps one group event: a type code, a time held in a 64-bit long, and the event's data as a
 * nested GroupEventDataProtocolModel under tag 3.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class GroupEventProtocolModel : AbstractData
    {
        [DataModelProperty(1, "type", false, false, false, false), ProtoMember(1)]
        public sbyte type;
        /// <summary>
        /// Being a long, this time can hold values above 2,147,483,647, which the int time in
        /// ConcertProtocolModel cannot.
        /// </summary>
        [DataModelProperty(2, "tm", false, false, false, false), ProtoMember(2)]
        public long time;
        [DataModelProperty(3, "desc", false, false, false, false), ProtoMember(3)]
        public GroupEventDataProtocolModel data;

        public override string ToString()
        {
            return ("GroupEventProtocolModel{type=" + this.type + ", time=" + this.time + ", data=" + this.data + '}');
        }
    }
}
