/*
 * Pairs a chat room id with its name. The name is sent under key "n" and printed in single quotes,
 * so a null name shows as ''.
 */
namespace Logic.ProtocolModels
{
	/**
	 * Модель чат-комнаты
	 */
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class ChatRoomProtocolModel : AbstractData
	{
		public ChatRoomProtocolModel() : base()
		{
		}

		/**
		 * Идентификатор комнаты
		 */
		[DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public int id;

		/**
		 * Имя комнаты
		 */
		[DataModelProperty(2, "n", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public string name;

		public override string ToString()
		{
			return "ChatRoomProtocolModel{"
				+ "id=" + id
				+ ", name='" + name + '\''
				+ '}';
		}
	}
}
