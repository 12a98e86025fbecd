using System.Xml.Serialization;
using System;

namespace Logic.ProtocolModels
{
    /// <summary>
    /// Opponent entry in a concert battle header. The group-related fields are filled in only when
    /// the character represents a group.
    /// </summary>
    [DataModel, ProtoBuf.ProtoContract]
    public sealed class BattleHeaderConcertEnemyProtocolModel : AbstractData
    {
        /// <summary>
        /// Parameterless constructor needed by the serializer.
        /// </summary>
        public BattleHeaderConcertEnemyProtocolModel() : base()
        {
        }

        /**
         * Идентификатор персонажа или НИП
         */
        [DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
        public System.Int32 id;

        /**
         * true, если персонаж является победителем
         */
        [DataModelProperty(2, "rs", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
        public System.Boolean isWinner;

        /**
         * Идентификатор группы
         */
        [DataModelProperty(3, "grId", true, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
        public Nullable<System.Int32> groupId;

        /**
         * Идентификатор персонажа игрока в группе (не null, если персонаж - представитель группы)
         */
        [DataModelProperty(4, "hid", true, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
        public Nullable<System.Int32> heroId;

        /**
         * Название группы, представителем которой является этот персонаж
         */
        [DataModelProperty(5, "gn", true, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
        public System.String groupName;

        /**
         * Герб представленной группы
         */
        [DataModelProperty(6, "em", true, false, false, false), ProtoBuf.ProtoMember(6, IsRequired = false)]
        public GroupEmblemProtocolModel groupEmblem;

        /**
         * Принадлежность к подгруппе представленной группы
         * (не пустое, если персонаж - представитель группы, и группа поддерживает подгруппы)
         */
        [DataModelProperty(7, "gsub", true, false, false, false), ProtoBuf.ProtoMember(7, IsRequired = false)]
        public Nullable<System.SByte> subGroup;

        /**
         * Имя игрока. Если пустое, значит персонаж - НПС и является ассистентом из причала
         */
        [DataModelProperty(8, "n", true, false, false, false), ProtoBuf.ProtoMember(8, IsRequired = false)]
        public System.String heroName;

        /**
         * Уровень игрока
         */
        [DataModelProperty(9, "l", true, false, false, false), ProtoBuf.ProtoMember(9, IsRequired = false)]
        public Nullable<int> level;

        /// <summary>
        /// Strings are wrapped in single quotes, so a null name prints as '' and cannot be told
        /// apart from an empty name. The groupEmblem prints through its own ToString, or as nothing
        /// when null.
        /// </summary>
        public override string ToString()
        {
            return "BattleHeaderConcertEnemyProtocolModel{"
                + "id=" + id
                + ", isWinner=" + isWinner
                + ", groupId=" + groupId
                + ", heroId=" + heroId
                + ", groupName='" + groupName + '\''
                + ", groupEmblem=" + groupEmblem
                + ", subGroup=" + subGroup
                + ", heroName='" + heroName + '\''
                + ", level=" + level
                + '}';
        }
    }
}
