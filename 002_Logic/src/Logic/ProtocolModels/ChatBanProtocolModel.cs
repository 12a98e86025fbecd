using System;
using System.Xml.Serialization;

namespace Logic.ProtocolModels
{
    /**
     * Запись в БД о бане
     */
    [DataModel, ProtoBuf.ProtoContract]
    public sealed class ChatBanProtocolModel : AbstractData
    {
        /// <summary>
        /// Parameterless constructor needed by the serializer.
        /// </summary>
        public ChatBanProtocolModel() : base()
        {
        }

        /**
         * Уникальный идентификатор
         */
        [DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
        public Int32 id;

        /**
         * Идентификатор обладателя бана
         */
        [DataModelProperty(2, "pid", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
        public Int32 subjectId;

        /**
         * Имя обладателя бана
         */
        [DataModelProperty(3, "n", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
        public String subjectName;

        /**
         * Идентификатор автора бана
         */
        [DataModelProperty(4, "aid", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
        public Int32 authorId;

        /**
         * Тип бана. Зависит от бэкэнда
         * 0: IP-бан (по умолчанию)
         * 1: Бан по ID
         */
        [DataModelProperty(5, "type", false, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
        public SByte type;

        /**
         * Значение id или ip, в зависимости от type
         */
        [DataModelProperty(6, "v", false, false, false, false), ProtoBuf.ProtoMember(6, IsRequired = false)]
        public String value;

        /**
         * Дата создания записи о бане. Java-timestamp, Миллисекунды с 1 января 1970 года.
         */
        [DataModelProperty(7, "ctm", false, false, false, false), ProtoBuf.ProtoMember(7, IsRequired = false)]
        public Int64 creationTime;

        /**
         * Дата окончания бана. Java-timestamp, Миллисекунды с 1 января 1970 года.
         */
        [DataModelProperty(8, "upto", true, false, false, false), ProtoBuf.ProtoMember(8, IsRequired = false)]
        public Nullable<Int64> upto;

        /**
         * Комментарий к бану, может быть не заполнен.
         */
        [DataModelProperty(9, "desc", true, false, false, false), ProtoBuf.ProtoMember(9, IsRequired = false)]
        public String description;

        /**
         * Виртуальный бан
         */
        [DataModelProperty(10, "virtual", true, false, false, false), ProtoBuf.ProtoMember(10, IsRequired = false)]
        public Nullable<bool> virtualBan;

        /**
         * Истекший бан
         */
        [DataModelProperty(11, "expired", true, false, false, false), ProtoBuf.ProtoMember(11, IsRequired = false)]
        public Nullable<bool> expired;

        /// <summary>
        /// Times are Java milliseconds. For example, 1000 means one second after 1970-01-01 UTC, so
        /// divide by 1000 before passing the value to DateTimeOffset.FromUnixTimeSeconds. A null
        /// upto prints as empty.
        /// </summary>
        public override string ToString()
        {
            return "ChatBanProtocolModel{" +
                "id=" + id +
                ", subjectId=" + subjectId +
                ", subjectName='" + subjectName + '\'' +
                ", authorId=" + authorId +
                ", type=" + type +
                ", value='" + value + '\'' +
                ", creationTime=" + creationTime +
                ", upto=" + upto +
                ", description='" + description + '\'' +
                ", virtualBan=" + virtualBan +
                ", expired=" + expired +
                '}';
        }
    }
}
