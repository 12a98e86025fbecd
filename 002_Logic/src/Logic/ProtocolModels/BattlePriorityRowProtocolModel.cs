using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// One row of the battle tactics list. actionType selects how actionId is read: 1 means an
	/// ability protoId, 2 means an item id.
	/// </summary>
	[ProtoBuf.ProtoContract, DataModel]
	public sealed class BattlePriorityRowProtocolModel : AbstractData
	{
		public BattlePriorityRowProtocolModel() : base()
		{
		}

		/**
		 * Позиция из списка приоритетов (тактика), начиная с 1
		 */
		[DataModelProperty(1, "pos", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public SByte tacticPosition;

		/**
		 * 1 == умение, 2 == использовать предмет
		 */
		[DataModelProperty(2, "type", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public SByte actionType;

		/**
		 * Если type == 1, то protoId умения, если type == 2, то id предмета. Если не присутствует, то действие не будет учитываться при генерации боя, но будет сохранено в базе
		 */
		[DataModelProperty(3, "act", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public Int32 actionId;

		/**
		 * Линии условий, при которых тактика будет исполняться
		 */
		[DataModelProperty(4, "cond", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public List<Int16> tacticConditions;

		/// <summary>
		/// tacticConditions is a List, so it prints as its type name rather than its elements.
		/// </summary>
		public override string ToString()
		{
			return "BattlePriorityRowProtocolModel{"
				+ "tacticPosition=" + tacticPosition
				+ ", actionType=" + actionType
				+ ", actionId=" + actionId
				+ ", tacticConditions=" + tacticConditions
				+ '}';
		}
	}
}
