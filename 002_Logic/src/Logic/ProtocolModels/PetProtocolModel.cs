/*
 * Describes a pet item, adding pet-specific fields to the item model it extends. Each field pairs
 * a protobuf-net ProtoMember tag with a DataModelProperty entry that carries the same number and a
 * short key. The pet's tags start at 101 and run to 117. ToString prints every pet field and then
 * appends the base item's own text.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.PET)]
    public sealed class PetProtocolModel : ItemProtocolModel {
        /// <summary>
        /// SByte fields such as this one hold only -128 to 127. For example, 200 does not fit: an
        /// unchecked cast of 200 stores -56.
        /// </summary>
        [ProtoMember(101)]
        [DataModelProperty(101, "crit", false, false, false, false)]
        public SByte criticalChance;

        /// <summary>
        /// A non-nullable Int32 has no "unset" state, so a value that never arrives on the wire
        /// deserializes as 0, the field default.
        /// </summary>
        [ProtoMember(102)]
        [DataModelProperty(102, "exp", false, false, false, false)]
        public Int32 experience;

        [ProtoMember(103)]
        [DataModelProperty(103, "expNext", false, false, false, false)]
        public Int32 experienceNextLevel;

        [ProtoMember(104)]
        [DataModelProperty(104, "strLvl", false, false, false, false)]
        public SByte strengthLevel;

        [ProtoMember(105)]
        [DataModelProperty(105, "dexLvl", false, false, false, false)]
        public SByte dexterityLevel;

        [ProtoMember(106)]
        [DataModelProperty(106, "vitLvl", false, false, false, false)]
        public SByte vitalityLevel;

        [ProtoMember(107)]
        [DataModelProperty(107, "str", false, false, false, false)]
        public Int32 strength;

        [ProtoMember(108)]
        [DataModelProperty(108, "dex", false, false, false, false)]
        public Int32 dexterity;

        [ProtoMember(109)]
        [DataModelProperty(109, "vit", false, false, false, false)]
        public Int32 vitality;

        [ProtoMember(110)]
        [DataModelProperty(110, "abl1", false, false, false, false)]
        public SByte ability1Level;

        [ProtoMember(111)]
        [DataModelProperty(111, "abl2", false, false, false, false)]
        public SByte ability2Level;

        [ProtoMember(112)]
        [DataModelProperty(112, "abl3", false, false, false, false)]
        public SByte ability3Level;

        /// <summary>
        /// This is the only collection on the pet model. Its entry's first flag is true, unlike the
        /// scalar fields above.
        /// </summary>
        [ProtoMember(113)]
        [DataModelProperty(113, "effects", true, false, false, false)]
        public List<PetEffectProtocolModel> effects;

        /// <summary>
        /// Tags jump from 113 to 115. protobuf matches values by number, not by declaration order,
        /// so no member here receives field 114.
        /// </summary>
        [ProtoMember(115)]
        [DataModelProperty(115, "strb", false, false, false, false)]
        public Int32 strengthBonus;

        [ProtoMember(116)]
        [DataModelProperty(116, "dexb", false, false, false, false)]
        public Int32 dexterityBonus;

        [ProtoMember(117)]
        [DataModelProperty(117, "vitb", false, false, false, false)]
        public Int32 vitalityBonus;

        /// <summary>
        /// Concatenating the effects list calls List's own ToString, which prints the list's type
        /// name rather than its elements. A null list prints as nothing.
        /// </summary>
        public override string ToString() {
            return "PetProtocolModel{" +
                "criticalChance=" + criticalChance +
                ", experience=" + experience +
                ", experienceNextLevel=" + experienceNextLevel +
                ", strengthLevel=" + strengthLevel +
                ", dexterityLevel=" + dexterityLevel +
                ", vitalityLevel=" + vitalityLevel +
                ", strength=" + strength +
                ", dexterity=" + dexterity +
                ", vitality=" + vitality +
                ", ability1Level=" + ability1Level +
                ", ability2Level=" + ability2Level +
                ", ability3Level=" + ability3Level +
                ", effects=" + effects +
                ", strengthBonus=" + strengthBonus +
                ", dexterityBonus=" + dexterityBonus +
                ", vitalityBonus=" + vitalityBonus +
                "} " + base.ToString();
        }
    }
}
