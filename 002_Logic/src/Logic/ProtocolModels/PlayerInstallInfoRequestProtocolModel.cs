/*
 * Request message carrying four strings: status, source, campaign and siteId. protobuf-net writes
 * them under tags 1 to 4, and the DataModelProperty indices use the same numbers.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class PlayerInstallInfoRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "status", true, false, false, false)]
		public string status;
		[ProtoMember(2)]
		[DataModelProperty(2, "source", true, false, false, false)]
		public string source;
		[DataModelProperty(3, "campaign", true, false, false, false)]
		[ProtoMember(3)]
		public string campaign;
		[ProtoMember(4)]
		[DataModelProperty(4, "siteId", true, false, false, false)]
		public string siteId;
		public override string ToString()
		{
			// Each string is wrapped in single quotes, and string.Concat turns a null into empty
			// text, so an unset status prints as status=''.
			return string.Concat(new object[]
			{
				"PlayerInstallInfoRequestProtocolModel{status='",
				this.status,
				'\'',
				", source='",
				this.source,
				'\'',
				", campaign='",
				this.campaign,
				'\'',
				", siteId='",
				this.siteId,
				'\'',
				'}'
			});
		}
	}
}
