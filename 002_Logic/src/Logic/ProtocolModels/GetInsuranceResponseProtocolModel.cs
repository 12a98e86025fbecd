/*
 * Describes a hero's insurance: its type, an until time, several integer percent and bonus values,
 * a map bonus and an optional list of InsuranceProtocolModel entries.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class GetInsuranceResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "type", false, false, false, false)]
		public int insuranceType;

		[ProtoMember(2)]
		[DataModelProperty(2, "tm", false, false, false, false)]
		public int insuranceUntil;

		/// <summary>
		/// saveMoneyPercent (tag 3, key "percent") and moneySavePercent (tag 4, key "base") have
		/// near-identical names, so swapping them changes which value goes out under each tag.
		/// </summary>
		[DataModelProperty(3, "percent", false, false, false, false)]
		[ProtoMember(3)]
		public int saveMoneyPercent;

		[ProtoMember(4)]
		[DataModelProperty(4, "base", false, false, false, false)]
		public int moneySavePercent;

		[DataModelProperty(5, "bonus", false, false, false, false)]
		[ProtoMember(5)]
		public int moneySaveBonus;

		[DataModelProperty(6, "map", false, false, false, false)]
		[ProtoMember(6)]
		public int mapTotalBonus;

		/// <summary>
		/// The only field here with the first DataModelProperty flag set; it stays null when no
		/// entries arrive.
		/// </summary>
		[DataModelProperty(7, "list", true, false, false, false)]
		[ProtoMember(7)]
		public List<InsuranceProtocolModel> list;

		public GetInsuranceResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetInsuranceResponseProtocolModel{insuranceType=",
				this.insuranceType,
				", insuranceUntil=",
				this.insuranceUntil,
				", saveMoneyPercent=",
				this.saveMoneyPercent,
				", moneySavePercent=",
				this.moneySavePercent,
				", moneySaveBonus=",
				this.moneySaveBonus,
				", mapTotalBonus=",
				this.mapTotalBonus,
				", list=",
				this.list,
				'}'
			});
		}
	}
}
