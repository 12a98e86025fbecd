namespace Logic.ProtocolModels
{
	/**
	 * Информация о результатах боя
	 */
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class BattleDataProtocolModel : AbstractData
	{
		/// <summary>
		/// The last DataModelProperty argument gives a default value as a string: "0" for battleId,
		/// "false" for first.
		/// </summary>
		public BattleDataProtocolModel() : base()
		{
		}

		/**
		 * Порядковый номер боя
		 */
		[DataModelProperty(1, "bid", false, false, false, false, "0"), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public System.Int32 battleId;

		/**
		 * Если не null, то боец атаковал первым
		 */
		[DataModelProperty(2, "first", true, false, false, false, "false"), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public System.Boolean? first;

		/// <summary>
		/// An absent "first" prints as an empty value, not as false.
		/// </summary>
		public override string ToString()
		{
			return "BattleDataProtocolModel{"
				+ "battleId=" + battleId
				+ ", first=" + first
				+ '}';
		}
	}
}
