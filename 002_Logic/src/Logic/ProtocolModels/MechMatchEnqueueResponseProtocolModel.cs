/*
 * Response that returns one int team number at protobuf-net tag 1, with "team" as its
 * DataModelProperty key, and prints it as "team=".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchEnqueueResponseProtocolModel : AbstractData
	{
		public MechMatchEnqueueResponseProtocolModel()
		{
		}

		[DataModelProperty(1, "team", false, false, false, false)]
		[ProtoMember(1)]
		public int team;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchEnqueueResponseProtocolModel{team=",
				this.team,
				'}'
			});
		}
	}
}
