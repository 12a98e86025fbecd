/*
 * Receipt data sent inside SysMobilePaymentRequestProtocolModel. It holds an id string, an integer
 * account id, and packet, signature and currency strings under tags 1 to 5.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysMobileReceiptProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public string id;
		[ProtoMember(2)]
		[DataModelProperty(2, "accountId", false, false, false, false)]
		public int accountId;
		[DataModelProperty(3, "packet", false, false, false, false)]
		[ProtoMember(3)]
		public string packet;
		/// <summary>
		/// signature and currency sit at tags 4 and 5; a null value is not written, so a reader
		/// leaves the field null.
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "signature", true, false, false, false)]
		public string signature;
		[ProtoMember(5)]
		[DataModelProperty(5, "currency", true, false, false, false)]
		public string currency;
		public override string ToString()
		{
			// Every string field is quoted and accountId is not, e.g. {id='a1', accountId=5,
			// packet='', signature='', currency=''} when only id and accountId are set.
			return string.Concat(new object[]
			{
				"SysMobileReceiptProtocolModel{id='",
				this.id,
				'\'',
				", accountId=",
				this.accountId,
				", packet='",
				this.packet,
				'\'',
				", signature='",
				this.signature,
				'\'',
				", currency='",
				this.currency,
				'\'',
				'}'
			});
		}
	}
}
