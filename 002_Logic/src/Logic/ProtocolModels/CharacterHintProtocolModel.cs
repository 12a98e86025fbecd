/*
 * One character hint entry: an effect id, an SByte hint type and how many hints of that type there
 * are. For example, id 5, type 2, count 3 means three hints of type 2 for effect 5.
 */
using System;

namespace Logic.ProtocolModels
{
    [DataModel, ProtoBuf.ProtoContract]
    public sealed class CharacterHintProtocolModel : AbstractData
    {
        public CharacterHintProtocolModel() : base()
        {
        }

        /**
         * Идентификатор эффекта
         */
        [DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
        public int id;

        /**
         * Тип подсказки
         */
        [DataModelProperty(2, "type", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
        public SByte hintType;

        /**
         * Количество подсказок одного типа
         */
        [DataModelProperty(3, "count", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
        public int count;

        public override string ToString()
        {
            // Every field is non-nullable, so an empty model prints zeros; hintType is limited to
            // -128..127.
            return "CharacterHintProtocolModel{"
                + "id=" + id
                + ", hintType=" + hintType
                + ", count=" + count
                + '}';
        }
    }
}
