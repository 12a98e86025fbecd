/*
 * Pairs an integer coward chance with a retry flag; the hero search model carries the same two
 * values under the same keys "cvrd" and "rt", but there they are nullable.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class BattleStartCowardiceProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "cvrd", false, false, false, false)]
        public int cowardChance;

        [DataModelProperty(2, "rt", false, false, false, false)]
        [ProtoMember(2)]
        public bool reTry;

        public override string ToString()
        {
            return "BattleStartCowardiceProtocolModel{" + "cowardChance=" + cowardChance + ", reTry=" + reTry + '}';
        }
    }
}
