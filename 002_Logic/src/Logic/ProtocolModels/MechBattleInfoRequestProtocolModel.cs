/*
 * Request that carries one string id at protobuf-net tag 1, with the DataModelProperty key "gpi";
 * ToString quotes the id and prints '' when it is null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechBattleInfoRequestProtocolModel : AbstractData
	{
		public MechBattleInfoRequestProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "gpi", false, false, false, false)]
		public string id;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechBattleInfoRequestProtocolModel{id='",
				this.id,
				'\'',
				'}'
			});
		}
	}
}
