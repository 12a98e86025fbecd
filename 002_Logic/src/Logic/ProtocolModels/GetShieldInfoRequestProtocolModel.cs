/*
 * Sends a list of integer ids as field 1 under key "l", the same number and key that
 * GetShieldInfoResponseProtocolModel uses for its list.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [ProtoContract, DataModel]
    public sealed class GetShieldInfoRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "l", false, false, false, false), ProtoMember(1)]
        public List<int> heroes;

        public override string ToString()
        {
            return ("GetShieldInfoRequestProtocolModel{heroes=" + this.heroes + '}');
        }
    }
}
