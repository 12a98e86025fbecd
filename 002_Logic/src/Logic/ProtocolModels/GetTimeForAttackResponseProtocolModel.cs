/*
 * Holds AttackInfoProtocolModel entries in field 1 and a request string in field 2.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetTimeForAttackResponseProtocolModel : AbstractData
    {
        /// <summary>
        /// The field is named infos, but its DataModelProperty key is "statuses". The attributes
        /// carry the key and the number, not the field name.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "statuses", false, false, false, false)]
        public List<AttackInfoProtocolModel> infos;
        [DataModelProperty(2, "req", true, false, false, false), ProtoMember(2)]
        public string request;

        public override string ToString()
        {
            return ("GetTimeForAttackResponseProtocolModel{infos=" + this.infos + ", request='" + this.request + '\'' + '}');
        }
    }
}
