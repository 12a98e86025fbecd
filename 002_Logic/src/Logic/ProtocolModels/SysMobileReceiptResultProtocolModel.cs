/*
 * Per-receipt result sent inside SysMobilePaymentResponseProtocolModel: the receipt id, a result
 * string and a purchase token.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysMobileReceiptResultProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public string id;
		[ProtoMember(2)]
		[DataModelProperty(2, "r", false, false, false, false)]
		public string result;
		/// <summary>
		/// The token travels under tag 3; when it is null it is omitted from the stream and prints
		/// as purchaseToken=''.
		/// </summary>
		[DataModelProperty(3, "pt", true, false, false, false)]
		[ProtoMember(3)]
		public string purchaseToken;
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"SysMobileReceiptResultProtocolModel{id='",
				this.id,
				'\'',
				", result='",
				this.result,
				'\'',
				", purchaseToken='",
				this.purchaseToken,
				'\'',
				'}'
			});
		}
	}
}
