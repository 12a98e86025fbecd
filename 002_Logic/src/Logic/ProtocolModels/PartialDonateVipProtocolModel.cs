/*
 * Describes a VIP donation as a partial response. It carries the donator's id and name, an
 * account-until value, a token and an expire time, under protobuf-net tags 20 to 24.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(24), ProtoContract, Serializable]
	public sealed class PartialDonateVipProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "donatorId", false, false, false, false), ProtoMember(20)]
		public int donatorId;

		[DataModelProperty(21, "name", false, false, false, false), ProtoMember(21)]
		public string donatorName;

		/// <summary>
		/// Stored as a long, unlike the int fields, so values beyond the Int32 range fit.
		/// </summary>
		[DataModelProperty(22, "until", false, false, false, false), ProtoMember(22)]
		public long accountUntil;

		[DataModelProperty(23, "t", false, false, false, false), ProtoMember(23)]
		public int token;

		[DataModelProperty(24, "et", false, false, false, false), ProtoMember(24)]
		public int expireTime;

		public override string ToString()
		{
			// The quote characters wrap the name, so a null name prints as donatorName=''.
			object[] args = new object[]
			{
				"PartialDonateVipProtocolModel{donatorId=",
				donatorId,
				", donatorName='",
				donatorName,
				'\'',
				", accountUntil=",
				accountUntil,
				", token=",
				token,
				", expireTime=",
				expireTime,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
