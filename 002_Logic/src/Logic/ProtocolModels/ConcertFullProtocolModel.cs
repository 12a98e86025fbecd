namespace Logic.ProtocolModels
{
	/// <summary>
	/// Full concert state. Tag 7 is not used.
	/// </summary>
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class ConcertFullProtocolModel : AbstractData
	{
		public ConcertFullProtocolModel() : base()
		{
		}

		/**
		 * Идентификатор концерта
		 */
		[DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public int concertId;

		/**
		 * Идентификатор типа концерта
		 */
		[DataModelProperty(2, "protoId", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public int concertTypeId;

		/**
		 * Идентификатор места проведения концерта
		 */
		[DataModelProperty(3, "pl", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public sbyte concertPlaceId;

		/**
		 * Время проведения концерта
		 */
		[DataModelProperty(4, "stm", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public int time;

		/**
		 * Количество команд, в настоящий момент участвующих в туре
		 */
		[DataModelProperty(5, "tc", false, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
		public int teamsCount;

		/**
		 * Текущий статус концерта.
		 * 
		 * 0 - концерт закрыт.
		 * 1 - концерт открыт для регистрации.
		 * 2 - концерт уже идёт, запись не доступна.
		 */
		[DataModelProperty(6, "st", false, false, false, false), ProtoBuf.ProtoMember(6, IsRequired = false)]
		public sbyte status;

		/**
		 * Минимальный уровень участника
		 */
		[DataModelProperty(8, "l", false, false, false, false), ProtoBuf.ProtoMember(8, IsRequired = false)]
		public sbyte minLevel;

		/**
		 * Максимальный уровень участника
		 */
		[DataModelProperty(9, "L", false, false, false, false), ProtoBuf.ProtoMember(9, IsRequired = false)]
		public sbyte maxLevel;

		/**
		 * Деньги, выигранные в туре.
		 */
		[DataModelProperty(10, "rm", false, false, false, false), ProtoBuf.ProtoMember(10, IsRequired = false)]
		public int winTourMoney;

		/**
		 * Деньги, выигранные в концерте.
		 */
		[DataModelProperty(11, "prm", false, false, false, false), ProtoBuf.ProtoMember(11, IsRequired = false)]
		public int winConcertMoney;

		/**
		 * Количество звёзд, выигранное в концерте.
		 */
		[DataModelProperty(12, "prs", false, false, false, false), ProtoBuf.ProtoMember(12, IsRequired = false)]
		public int winConcertStars;

		/**
		 * id предмета, выигранного в концерте
		 */
		[DataModelProperty(13, "pri", true, false, false, false), ProtoBuf.ProtoMember(13, IsRequired = false)]
		public int? winConcertItemDbId;

		/**
		 * Уровень предмета, выигранного в концерте
		 */
		[DataModelProperty(14, "pril", true, false, false, false), ProtoBuf.ProtoMember(14, IsRequired = false)]
		public int? winConcertItemLevel;

		/**
		 * Статус для пользователя, выставляемый концертом.
		 */
		[DataModelProperty(15, "pst", true, false, false, false), ProtoBuf.ProtoMember(15, IsRequired = false)]
		public string concertPlayerStatus;

		/// <summary>
		/// Level limits and place are SByte values, so they range from -128 to 127. A null
		/// winConcertItemDbId or level prints as empty.
		/// </summary>
		public override string ToString()
		{
			return "ConcertFullProtocolModel{"
				+ "concertId=" + concertId
				+ ", concertTypeId=" + concertTypeId
				+ ", concertPlaceId=" + concertPlaceId
				+ ", time=" + time
				+ ", teamsCount=" + teamsCount
				+ ", status=" + status
				+ ", minLevel=" + minLevel
				+ ", maxLevel=" + maxLevel
				+ ", winTourMoney=" + winTourMoney
				+ ", winConcertMoney=" + winConcertMoney
				+ ", winConcertStars=" + winConcertStars
				+ ", winConcertItemDbId=" + winConcertItemDbId
				+ ", winConcertItemLevel=" + winConcertItemLevel
				+ ", concertPlayerStatus='" + concertPlayerStatus + '\''
				+ '}';
		}
	}
}
