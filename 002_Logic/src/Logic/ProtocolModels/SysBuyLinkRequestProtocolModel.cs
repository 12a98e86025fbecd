/*
 * Request carrying one offer string under tag 1; ToString quotes it, so a null offer prints as
 * offer=''.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysBuyLinkRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "offer", true, false, false, false)]
		public string offer;
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"SysBuyLinkRequestProtocolModel{offer='",
				this.offer,
				'\'',
				'}'
			});
		}
	}
}
