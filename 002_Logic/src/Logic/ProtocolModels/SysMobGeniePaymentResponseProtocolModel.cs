/*
 * Payment response returning one request id string under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysMobGeniePaymentResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "rid", false, false, false, false)]
		public string requestId;
		public override string ToString()
		{
			// The id is wrapped in single quotes, and a null id becomes requestId=''.
			return string.Concat(new object[]
			{
				"SysMobGeniePaymentResponseProtocolModel{requestId='",
				this.requestId,
				'\'',
				'}'
			});
		}
	}
}
