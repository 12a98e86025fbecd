/*
 * Asks for attack info on a list of integer ids, with a request string in field 2 and an optional
 * getShieldInfo flag in field 3.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetTimeForAttackRequestProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "heroes", true, false, false, false)]
        public List<int> heroes;
        [ProtoMember(2), DataModelProperty(2, "req", true, false, false, false)]
        public string request;
        /// <summary>
        /// Because this is nullable, leaving it null omits field 3 entirely, which differs from
        /// sending false.
        /// </summary>
        [ProtoMember(3), DataModelProperty(3, "shi", true, false, false, false)]
        public bool? getShieldInfo;

        public override string ToString()
        {
            return ("GetTimeForAttackRequestProtocolModel{heroes=" + this.heroes + ", request='" + this.request + '\'' + ", getShieldInfo=" + this.getShieldInfo + '}');
        }
    }
}
