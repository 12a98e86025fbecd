/*
 * Carries one attack record as a protobuf-net message: five nullable fields numbered 1 to 5, each
 * also tagged with a short DataModelProperty key.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class AttackInfoProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", true, false, false, false), ProtoMember(1)]
        public int? id;
        /// <summary>
        /// Held as sbyte, so only values from -128 to 127 fit.
        /// </summary>
        [ProtoMember(2), DataModelProperty(2, "res", true, false, false, false)]
        public sbyte? attackResult;
        [DataModelProperty(3, "atm", true, false, false, false), ProtoMember(3)]
        public long? timeForAttack;
        [ProtoMember(4), DataModelProperty(4, "rvg", true, false, false, false)]
        public bool? revenge;
        [DataModelProperty(5, "shet", true, false, false, false), ProtoMember(5)]
        public int? shieldExpireTime;

        public override string ToString()
        {
            // A null field prints as nothing, so an unset revenge gives "revenge=," in the output.
            return ("AttackInfoProtocolModel{id=" + this.id + ", attackResult=" + this.attackResult + ", timeForAttack=" + this.timeForAttack + ", revenge=" + this.revenge + ", shieldExpireTime=" + this.shieldExpireTime + '}');
        }
    }
}
