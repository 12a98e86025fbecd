/*
 * Holds one HeroShieldInfoProtocolModel per hero as repeated field 1; ToString shows the List type
 * name rather than each entry.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetShieldInfoResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "l", false, false, false, false), ProtoMember(1)]
        public List<HeroShieldInfoProtocolModel> heroes;

        public override string ToString()
        {
            return ("GetShieldInfoResponseProtocolModel{heroes=" + this.heroes + '}');
        }
    }
}
