/*
 * Describes one NPC opponent in a battle search result. Only id and sex are non-nullable; every
 * other field is a nullable value or a reference, so a message can carry just the id and leave
 * stats, level, name and equipment unset. ProtoMember and DataModelProperty numbers match on every
 * field, running from 1 to 17 and then jumping to 20.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class BattleFindNPCProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, false, false)]
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        [DataModelProperty(2, "num", true, false, false, false)]
        public int? num;

        [ProtoMember(3)]
        [DataModelProperty(3, "type", true, false, false, false)]
        public int? type;

        [DataModelProperty(4, "prz", true, false, false, false)]
        [ProtoMember(4)]
        public ScriptPrizeProtocolModel prize;

        [DataModelProperty(5, "str", true, false, false, false, "0")]
        [ProtoMember(5)]
        public int? strength;

        [DataModelProperty(6, "dex", true, false, false, false, "0")]
        [ProtoMember(6)]
        public int? dexterity;

        [ProtoMember(7)]
        [DataModelProperty(7, "vit", true, false, false, false, "0")]
        public int? vitality;

        [ProtoMember(8)]
        [DataModelProperty(8, "talent", true, false, false, false, "0")]
        public int? talent;

        [ProtoMember(9)]
        [DataModelProperty(9, "equipId", true, false, false, false, "0")]
        public int? equipId;

        [DataModelProperty(10, "lvl", true, false, false, false, "0")]
        [ProtoMember(10)]
        public int? level;

        [DataModelProperty(11, "name", true, false, false, false)]
        [ProtoMember(11)]
        public string name;

        /// <summary>
        /// Equipment entries are shorts, and their colors are kept in the separate sbyte array
        /// below.
        /// </summary>
        [ProtoMember(12)]
        [DataModelProperty(12, "equip", true, false, false, false)]
        public List<short> equip;

        [ProtoMember(13)]
        [DataModelProperty(13, "colors", true, false, false, false)]
        public sbyte[] equipColors;

        [DataModelProperty(14, "classID", true, false, false, false, "0")]
        [ProtoMember(14)]
        public int? heroClassId;

        /// <summary>
        /// A plain int, so a new instance holds 0 until it is assigned, even though its attribute
        /// carries the string "-1".
        /// </summary>
        [DataModelProperty(15, "sex", false, false, false, false, "-1")]
        [ProtoMember(15)]
        public int sex;

        [DataModelProperty(16, "nid", true, false, false, false)]
        [ProtoMember(16)]
        public int? nameIndex;

        /// <summary>
        /// An integer seed sent as field 17; nothing in this model derives equipment from it.
        /// </summary>
        [DataModelProperty(17, "eqsd", true, false, false, false)]
        [ProtoMember(17)]
        public int? equipSeed;

        /// <summary>
        /// The only float field here, and nullable; its attribute carries the string "-1" beside
        /// it.
        /// </summary>
        [DataModelProperty(20, "hppr", true, false, false, false, "-1")]
        [ProtoMember(20)]
        public float? hpProgress;

        /// <summary>
        /// Uses the same format as the hero model: a quoted name, nulls printed as empty text, and
        /// the list and array shown by their type names.
        /// </summary>
        public override string ToString()
        {
            return "BattleFindNPCProtocolModel{" +
                "id=" + id +
                ", num=" + num +
                ", type=" + type +
                ", prize=" + prize +
                ", strength=" + strength +
                ", dexterity=" + dexterity +
                ", vitality=" + vitality +
                ", talent=" + talent +
                ", equipId=" + equipId +
                ", level=" + level +
                ", name='" + name + '\'' +
                ", equip=" + equip +
                ", equipColors=" + equipColors +
                ", heroClassId=" + heroClassId +
                ", sex=" + sex +
                ", nameIndex=" + nameIndex +
                ", equipSeed=" + equipSeed +
                ", hpProgress=" + hpProgress +
                '}';
        }
    }
}
