/*
 * Rating stats for an event: an int type and three generic counters, all plain ints tagged 1 to 4
 * that read as 0 when absent.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class RatingEventStatsProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "t", false, false, false, false)]
		public int type;

		/// <summary>
		/// The counters carry no names of their own here; what each one counts cannot be read from
		/// this type.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(2, "c1", false, false, false, false)]
		public int counter1;

		[ProtoMember(3)]
		[DataModelProperty(3, "c2", false, false, false, false)]
		public int counter2;

		[DataModelProperty(4, "c3", false, false, false, false)]
		[ProtoMember(4)]
		public int counter3;

		public RatingEventStatsProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"RatingEventStatsProtocolModel{type=",
				this.type,
				", counter1=",
				this.counter1,
				", counter2=",
				this.counter2,
				", counter3=",
				this.counter3,
				'}'
			});
		}
	}
}
