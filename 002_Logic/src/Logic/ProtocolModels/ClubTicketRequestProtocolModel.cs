/*
 * Request whose only content is an sbyte dummy in field 1 under key "d"; ToString prints its
 * numeric value.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubTicketRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "d", false, false, false, false)]
        public sbyte dummy;

        public override string ToString()
        {
            return "ClubTicketRequestProtocolModel{dummy=" + dummy + '}';
        }
    }
}
