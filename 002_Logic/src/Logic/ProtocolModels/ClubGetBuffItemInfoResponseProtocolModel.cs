/*
 * Returns hint as a Dictionary from string to ObjectValue in field 1; Dictionary does not override
 * ToString, so this prints the type name, not its entries.
 */
using System.Collections.Generic;
using proto.protobuf.util;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubGetBuffItemInfoResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "hint", false, false, false, false)]
        public Dictionary<string, ObjectValue> hint;

        public override string ToString()
        {
            return "ClubGetBuffItemInfoResponseProtocolModel{hint=" + hint + '}';
        }
    }
}
