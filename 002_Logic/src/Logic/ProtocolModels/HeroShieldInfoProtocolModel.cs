/*
 * Pairs a hero id with a shield expiry time as two ints in fields 1 and 2, keyed "h" and "t"; each
 * reads as 0 when absent.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class HeroShieldInfoProtocolModel : AbstractData
    {
        [DataModelProperty(1, "h", false, false, false, false), ProtoMember(1)]
        public int heroId;
        [ProtoMember(2), DataModelProperty(2, "t", false, false, false, false)]
        public int timeExpireShield;

        public override string ToString()
        {
            return ("HeroShieldInfoProtocolModel{heroId=" + this.heroId + ", timeExpireShield=" + this.timeExpireShield + '}');
        }
    }
}
