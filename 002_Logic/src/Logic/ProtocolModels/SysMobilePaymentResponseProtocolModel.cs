/*
 * Mobile payment response wrapping one SysMobileReceiptResultProtocolModel under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysMobilePaymentResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "r", false, false, false, false)]
		public SysMobileReceiptResultProtocolModel result;
		public override string ToString()
		{
			// The nested result prints through its own ToString, or as nothing when it is null.
			return string.Concat(new object[]
			{
				"SysMobilePaymentResponseProtocolModel{result=",
				this.result,
				'}'
			});
		}
	}
}
