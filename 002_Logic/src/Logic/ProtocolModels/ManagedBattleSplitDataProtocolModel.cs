/*
 * One split entry: a choice id, an ability prototype id, a reference to another choice id, and a
 * commands string. commandsRefChoiceId is a plain int whose attribute carries the string "-1", yet
 * a new instance holds 0 until it is set.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ManagedBattleSplitDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "cid", false, false, false, false)]
        [ProtoMember(1)]
        public int choiceId;

        [DataModelProperty(2, "apid", false, false, false, false)]
        [ProtoMember(2)]
        public int abilityProtoId;

        [DataModelProperty(3, "crcid", false, false, false, false, "-1")]
        [ProtoMember(3)]
        public int commandsRefChoiceId;

        /// <summary>
        /// The commands travel as one string, which ToString wraps in single quotes.
        /// </summary>
        [DataModelProperty(4, "c", false, false, false, false)]
        [ProtoMember(4)]
        public string commands;

        public override string ToString()
        {
            return "ManagedBattleSplitDataProtocolModel{" +
                   "choiceId=" + choiceId +
                   ", abilityProtoId=" + abilityProtoId +
                   ", commandsRefChoiceId=" + commandsRefChoiceId +
                   ", commands='" + commands + '\'' +
                   '}';
        }
    }
}
