/*
 * Static description of a battle quest: id, name, description and the id of its zone. The zone id
 * is sent under the key "ResId" even though the field is named placeId.
 */
namespace Logic.ProtocolModels
{
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class BattleQuestPrototypeProtocolModel : AbstractData
	{
		public BattleQuestPrototypeProtocolModel() : base()
		{
		}

		/**
		 * Идентификатор
		 */
		[DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public int id;

		/**
		 * Имя
		 */
		[DataModelProperty(2, "name", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public string name;

		/**
		 * Описание
		 */
		[DataModelProperty(3, "desc", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public string description;

		/**
		 * Идентификатор зоны, в которой находится квест
		 */
		[DataModelProperty(4, "ResId", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public int placeId;

		public override string ToString()
		{
			// name and description are wrapped in single quotes, so an empty or null string shows
			// as '' and leading or trailing spaces stay visible.
			return "BattleQuestPrototypeProtocolModel{"
				+ "id=" + id
				+ ", name='" + name + '\''
				+ ", description='" + description + '\''
				+ ", placeId=" + placeId
				+ '}';
		}
	}
}
