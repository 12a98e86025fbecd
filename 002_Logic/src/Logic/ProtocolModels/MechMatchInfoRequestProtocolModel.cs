/*
 * Request that holds only a type string at protobuf-net tag 1, with "chaos" as the extra
 * DataModelProperty argument; ToString prints it quoted.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchInfoRequestProtocolModel : AbstractData
	{
		public MechMatchInfoRequestProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "type", false, false, false, false, "chaos")]
		public string type;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchInfoRequestProtocolModel{type='",
				this.type,
				'\'',
				'}'
			});
		}
	}
}
