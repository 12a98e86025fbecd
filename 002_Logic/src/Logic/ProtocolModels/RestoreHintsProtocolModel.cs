/*
 * Holds restore timing values: a current time; money, energy and fights times; a money value;
 * three periods; and a next-day time, all non-nullable under tags 1 to 9. ToString lists them in
 * tag order.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class RestoreHintsProtocolModel : AbstractData
	{
		/// <summary>
		/// currentTime and restoreNextDayTime are long and the other seven fields are int;
		/// GetBuffResponseProtocolModel carries this record as its optional restoreHints.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "tm", false, false, false, false)]
		public long currentTime;

		[DataModelProperty(2, "rmt", false, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public int restoreMoneyTime;

		/// <summary>
		/// restoreMoneyValue sits between the money time and the energy time, so tags do not group
		/// fields by kind: the times are at 2, 4 and 5, and the periods at 6 to 8.
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "rmv", false, false, false, false)]
		public int restoreMoneyValue;

		[DataModelProperty(4, "ret", false, false, false, false)]
		[ProtoBuf.ProtoMember(4)]
		public int restoreEnergyTime;

		[ProtoBuf.ProtoMember(5)]
		[DataModelProperty(5, "rft", false, false, false, false)]
		public int restoreFightsTime;

		[DataModelProperty(6, "rmp", false, false, false, false)]
		[ProtoBuf.ProtoMember(6)]
		public int restoreMoneyPeriod;

		[ProtoBuf.ProtoMember(7)]
		[DataModelProperty(7, "rep", false, false, false, false)]
		public int restoreEnergyPeriod;

		[DataModelProperty(8, "rfp", false, false, false, false)]
		[ProtoBuf.ProtoMember(8)]
		public int restoreFightsPeriod;

		[DataModelProperty(9, "rdt", false, false, false, false)]
		[ProtoBuf.ProtoMember(9)]
		public long restoreNextDayTime;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"RestoreHintsProtocolModel{currentTime=",
				this.currentTime,
				", restoreMoneyTime=",
				this.restoreMoneyTime,
				", restoreMoneyValue=",
				this.restoreMoneyValue,
				", restoreEnergyTime=",
				this.restoreEnergyTime,
				", restoreFightsTime=",
				this.restoreFightsTime,
				", restoreMoneyPeriod=",
				this.restoreMoneyPeriod,
				", restoreEnergyPeriod=",
				this.restoreEnergyPeriod,
				", restoreFightsPeriod=",
				this.restoreFightsPeriod,
				", restoreNextDayTime=",
				this.restoreNextDayTime,
				'}'
			});
		}
	}
}
