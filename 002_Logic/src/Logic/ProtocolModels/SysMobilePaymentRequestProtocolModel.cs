/*
 * Mobile payment request bundling one SysMobileReceiptProtocolModel with a nullable signed-byte
 * platform code.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysMobilePaymentRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "r", false, false, false, false)]
		[ProtoMember(1)]
		public SysMobileReceiptProtocolModel receipts;
		/// <summary>
		/// Because this field is nullable, an unset platform is left off the wire and can be told
		/// apart from an explicit 0.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(2, "p", true, false, false, false)]
		public sbyte? platform;
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"SysMobilePaymentRequestProtocolModel{receipts=",
				this.receipts,
				", platform=",
				this.platform,
				'}'
			});
		}
	}
}
