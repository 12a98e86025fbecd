/*
 * Is the fight variant of GroupEventDataProtocolModel, carried under the base's ProtoInclude tag
 * 0x3e9 (1001) and marked DataModel(1).
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel(1)]
    public sealed class GroupEventFightProtocolModel : GroupEventDataProtocolModel
    {
        /// <summary>
        /// Its numbers 10 to 0x11 (17) overlap those of GroupEventOtherProtocolModel. This is
        /// allowed because each subtype is written as a separate nested message.
        /// </summary>
        [ProtoMember(10), DataModelProperty(10, "t", false, false, false, false)]
        public int subtype;
        [ProtoMember(11), DataModelProperty(11, "bid", false, false, false, false)]
        public int battleId;
        [ProtoMember(12), DataModelProperty(12, "hid", false, false, false, false)]
        public int heroId;
        [ProtoMember(13), DataModelProperty(13, "n", false, false, false, false)]
        public string heroName;
        [DataModelProperty(14, "eid", false, false, false, false), ProtoMember(14)]
        public int enemyId;
        [ProtoMember(15), DataModelProperty(15, "en", false, false, false, false)]
        public string enemyHeroName;
        /// <summary>
        /// Both flags are plain bools, so an absent field reads as false after deserialization.
        /// </summary>
        [ProtoMember(0x10), DataModelProperty(0x10, "at", false, false, false, false)]
        public bool memberAttacker;
        [ProtoMember(0x11), DataModelProperty(0x11, "wr", false, false, false, false)]
        public bool memberWinner;

        public override string ToString()
        {
            // Hero names are wrapped in single quotes by char elements of the array, and the base
            // text follows after "} ".
            return string.Concat(new object[] { "GroupEventFightProtocolModel{subtype=", this.subtype, ", battleId=", this.battleId, ", heroId=", this.heroId, ", heroName='", this.heroName, '\'', ", enemyId=", this.enemyId, ", enemyHeroName='", this.enemyHeroName, '\'', ", memberAttacker=", this.memberAttacker, ", memberWinner=", this.memberWinner, "} ", base.ToString() });
        }
    }
}
