/*
 * Payment request carrying only a product id string under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysMobGeniePaymentRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "pid", false, false, false, false)]
		public string productId;
		public override string ToString()
		{
			// The id is wrapped in single quotes, and a null id becomes productId=''.
			return string.Concat(new object[]
			{
				"SysMobGeniePaymentRequestProtocolModel{productId='",
				this.productId,
				'\'',
				'}'
			});
		}
	}
}
