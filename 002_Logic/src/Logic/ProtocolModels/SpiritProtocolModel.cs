/*
 * Spirit state with the current spirit amount, a star cost, an auto count and auto flag, free,
 * one-time and end times, and ready and reserved amounts. Every field is a plain int except the
 * bool auto flag, so absent fields read as zero or false.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpiritProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "sp")]
		public int spirit;

		[ProtoMember(2), DataModelProperty(2, "sc")]
		public int spiritCostStars;

		[ProtoMember(3), DataModelProperty(3, "sac")]
		public int spiritAutoCount;

		[ProtoMember(4), DataModelProperty(4, "ftm")]
		public int spiritFreeTime;

		[ProtoMember(5), DataModelProperty(5, "spr")]
		public int spiritReady;

		[ProtoMember(6), DataModelProperty(6, "sprv")]
		public int spiritReserved;

		[ProtoMember(7), DataModelProperty(7, "auto")]
		public bool spiritAuto;

		[ProtoMember(8), DataModelProperty(8, "spot")]
		public int spiritOneTime;

		[ProtoMember(9), DataModelProperty(9, "spt")]
		public int spiritEndTime;

		public SpiritProtocolModel()
		{
		}

		/// <summary>
		/// All nine fields print in declaration order, which matches tags 1 through 9.
		/// </summary>
		public override string ToString()
		{
			return "SpiritProtocolModel{" +
				"spirit=" + spirit +
				", spiritCostStars=" + spiritCostStars +
				", spiritAutoCount=" + spiritAutoCount +
				", spiritFreeTime=" + spiritFreeTime +
				", spiritReady=" + spiritReady +
				", spiritReserved=" + spiritReserved +
				", spiritAuto=" + spiritAuto +
				", spiritOneTime=" + spiritOneTime +
				", spiritEndTime=" + spiritEndTime +
				'}';
		}
	}
}
