/*
 * Describes one hero candidate in a battle search result: identity, level, class, win and loss
 * counts, and optional group, reward, equipment, cowardice, attack and title details. Each field
 * carries the same number in ProtoMember and DataModelProperty. Several value fields are nullable,
 * so null stands for a value that was not set. BattleFindResponseProtocolModel holds a list of
 * these, and ToString joins every field into one line.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class BattleFindHeroProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public int id;

        [DataModelProperty(2, "name", false, false, false, false)]
        [ProtoMember(2)]
        public string name;

        [ProtoMember(3)]
        [DataModelProperty(3, "lvl", false, false, false, false)]
        public int level;

        /// <summary>
        /// Stored as sbyte, so the value must fit in the range -128 to 127.
        /// </summary>
        [DataModelProperty(4, "sex", false, false, false, false)]
        [ProtoMember(4)]
        public sbyte sex;

        [DataModelProperty(5, "classID", false, false, false, false)]
        [ProtoMember(5)]
        public int classId;

        [DataModelProperty(6, "wins", false, false, false, false)]
        [ProtoMember(6)]
        public int wins;

        [DataModelProperty(7, "loss", false, false, false, false)]
        [ProtoMember(7)]
        public int losses;

        [DataModelProperty(8, "desc", true, false, false, false)]
        [ProtoMember(8)]
        public string description;

        /// <summary>
        /// Null, true or false; C# string concatenation turns a null nullable into empty text, so
        /// ToString shows "vip=" with nothing after it.
        /// </summary>
        [DataModelProperty(9, "acc", true, false, false, false, "false")]
        [ProtoMember(9)]
        public bool? vip;

        [DataModelProperty(10, "grId", true, false, false, false, "0")]
        [ProtoMember(10)]
        public int? groupId;

        [DataModelProperty(11, "gn", true, false, false, false)]
        [ProtoMember(11)]
        public string groupName;

        [DataModelProperty(12, "em", true, false, false, false)]
        [ProtoMember(12)]
        public GroupEmblemProtocolModel emblem;

        [ProtoMember(13)]
        [DataModelProperty(13, "rwd", true, false, false, false)]
        public ScriptPrizeProtocolModel reward;

        /// <summary>
        /// Numbers 14 and 15 are unused; the numbering resumes at 16 and runs to 23 without further
        /// gaps.
        /// </summary>
        [DataModelProperty(16, "own", true, false, false, false, "false")]
        [ProtoMember(16)]
        public bool? regionOwner;

        /// <summary>
        /// Equipment ids are shorts (range -32768 to 32767), while the colors live in a separate
        /// sbyte array; nothing here ties the lengths of the two together.
        /// </summary>
        [DataModelProperty(17, "equip", true, false, false, false)]
        [ProtoMember(17)]
        public List<short> equipment;

        [ProtoMember(18)]
        [DataModelProperty(18, "colors", false, false, false, false)]
        public sbyte[] equipColors;

        [DataModelProperty(19, "cvrd", true, false, false, false, "0")]
        [ProtoMember(19)]
        public int? cowardice;

        [DataModelProperty(20, "rt", true, false, false, false, "false")]
        [ProtoMember(20)]
        public bool? reTry;

        [DataModelProperty(21, "at", false, false, false, false)]
        [ProtoMember(21)]
        public AttackInfoProtocolModel attackInfo;

        [DataModelProperty(22, "etl", true, false, false, false)]
        [ProtoMember(22)]
        public int? eventTitleLevel;

        /// <summary>
        /// A HeroBaseProtocolModel under field 23, the highest number used in this model.
        /// </summary>
        [ProtoMember(23)]
        [DataModelProperty(23, "actual", true, true, false, false)]
        public HeroBaseProtocolModel actual;

        /// <summary>
        /// Strings are wrapped in single quotes, null values print as empty text, and the
        /// List&lt;short&gt; and sbyte[] fields go through their own ToString, which gives the type
        /// name rather than the elements.
        /// </summary>
        public override string ToString()
        {
            return "BattleFindHeroProtocolModel{" +
                "id=" + id +
                ", name='" + name + '\'' +
                ", level=" + level +
                ", sex=" + sex +
                ", classId=" + classId +
                ", wins=" + wins +
                ", losses=" + losses +
                ", description='" + description + '\'' +
                ", vip=" + vip +
                ", groupId=" + groupId +
                ", groupName='" + groupName + '\'' +
                ", emblem=" + emblem +
                ", reward=" + reward +
                ", regionOwner=" + regionOwner +
                ", equipment=" + equipment +
                ", equipColors=" + equipColors +
                ", cowardice=" + cowardice +
                ", reTry=" + reTry +
                ", attackInfo=" + attackInfo +
                ", eventTitleLevel=" + eventTitleLevel +
                ", actual=" + actual +
                '}';
        }
    }
}
