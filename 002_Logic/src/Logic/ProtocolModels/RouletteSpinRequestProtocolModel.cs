/*
 * Spin request with two optional flags, retry and forReals, at protobuf-net tags 1 and 2. Since
 * both are nullable, each can be unset, true or false, and an unset flag prints as empty text in
 * ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class RouletteSpinRequestProtocolModel : AbstractData
	{
		public RouletteSpinRequestProtocolModel()
		{
		}

		[DataModelProperty(1, "retry", true, false, false, false)]
		[ProtoMember(1)]
		public bool? retry;

		[DataModelProperty(2, "reals", true, false, false, false)]
		[ProtoMember(2)]
		public bool? forReals;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"RouletteSpinRequestProtocolModel{retry=",
				this.retry,
				", forReals=",
				this.forReals,
				'}'
			});
		}
	}
}
