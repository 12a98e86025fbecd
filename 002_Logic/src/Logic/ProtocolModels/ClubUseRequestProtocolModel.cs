/*
 * Request with one nullable integer id in field 1; a null id prints as id= in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubUseRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", true, false, false, false)]
        public int? id;

        public override string ToString()
        {
            return "ClubUseRequestProtocolModel{id=" + id + '}';
        }
    }
}
