/*
 * Describes the changes in a pet upgrade on top of the item upgrade model. The ability levels and
 * the three stats are nullable, so a value that was not sent stays null instead of reading as 0.
 * The total upgrade level is a plain Int32 that always has a value.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.PET)]
    public sealed class PetUpgradeProtocolModel : ItemUpgradeProtocolModel {
        /// <summary>
        /// Here null means "not present", while 0 is a real level. Callers must check HasValue
        /// before reading Value, or an exception is thrown.
        /// </summary>
        [ProtoMember(21)]
        [DataModelProperty(21, "abl1", true, false, false, false)]
        public SByte? ability1Level;

        [ProtoMember(22)]
        [DataModelProperty(22, "abl2", true, false, false, false)]
        public SByte? ability2Level;

        [ProtoMember(23)]
        [DataModelProperty(23, "abl3", true, false, false, false)]
        public SByte? ability3Level;

        /// <summary>
        /// Int16 holds -32768 to 32767, narrower than the Int32 strength on the pet model itself. A
        /// delta of 40000 would not fit here.
        /// </summary>
        [ProtoMember(24)]
        [DataModelProperty(24, "str", true, false, false, false)]
        public Int16? strength;

        [ProtoMember(25)]
        [DataModelProperty(25, "dex", true, false, false, false)]
        public Int16? dexterity;

        [ProtoMember(26)]
        [DataModelProperty(26, "vit", true, false, false, false)]
        public Int16? vitality;

        /// <summary>
        /// This is the only non-nullable field in this model. Its first flag is false, where the
        /// nullable fields above have true.
        /// </summary>
        [ProtoMember(27)]
        [DataModelProperty(27, "ttl", false, false, false, false)]
        public Int32 totalUpgradeLevel;

        /// <summary>
        /// Null nullable fields print as empty text, giving output like "ability1Level=, ...".
        /// </summary>
        public override string ToString() {
            return "PetUpgradeProtocolModel{" +
                "ability1Level=" + ability1Level +
                ", ability2Level=" + ability2Level +
                ", ability3Level=" + ability3Level +
                ", strength=" + strength +
                ", dexterity=" + dexterity +
                ", vitality=" + vitality +
                ", totalUpgradeLevel=" + totalUpgradeLevel +
                "} " + base.ToString();
        }
    }
}
