/*
 * Holds a free-fight readiness flag, a next free-fight time and a limit, all plain values under
 * tags 1 to 3. Since bool renders as True or False, ToString prints e.g. "freeFightReady=False,
 * nextFreeFightTime=120, freeFightLimit=3".
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetFreeFightResponseProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "ff", false, false, false, false)]
		public bool freeFightReady;

		[DataModelProperty(2, "fft", false, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public int nextFreeFightTime;

		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "ffl", false, false, false, false)]
		public int freeFightLimit;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetFreeFightResponseProtocolModel{freeFightReady=",
				this.freeFightReady,
				", nextFreeFightTime=",
				this.nextFreeFightTime,
				", freeFightLimit=",
				this.freeFightLimit,
				'}'
			});
		}
	}
}
