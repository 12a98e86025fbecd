/*
 * Full description of one special offer, which SpecialOfferListProtocolModel carries in its list.
 * It holds an id, integer start and end times, several text tags, image, button and hot-news icon
 * URLs, a balance type and an offer type. It nests a list of SpecialOfferLotProtocolModel lots and
 * a list of SpecialOfferClientConditionProtocolModel groups. Each protobuf tag from 1 to 16
 * matches the DataModelProperty index of the same field, so a field keeps the same number in both
 * schemes.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferDescProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int id;

		/// <summary>
		/// startTime and endTime are plain ints, and this class gives them no unit.
		/// </summary>
		[DataModelProperty(2, "st", false, false, false, false)]
		[ProtoMember(2)]
		public int startTime;

		[DataModelProperty(3, "et", false, false, false, false)]
		[ProtoMember(3)]
		public int endTime;

		[DataModelProperty(4, "ht", false, false, false, false)]
		[ProtoMember(4)]
		public string headerTag;

		[DataModelProperty(5, "h2", false, false, false, false)]
		[ProtoMember(5)]
		public string header2Tag;

		[DataModelProperty(6, "ui", false, false, false, false)]
		[ProtoMember(6)]
		public string urlImage;

		[DataModelProperty(7, "ad", false, false, false, false)]
		[ProtoMember(7)]
		public string advertTag;

		[DataModelProperty(8, "a2", false, false, false, false)]
		[ProtoMember(8)]
		public string advert2Tag;

		[DataModelProperty(9, "bt", false, false, false, false)]
		[ProtoMember(9)]
		public int balanceType;

		[DataModelProperty(10, "lot", false, false, false, false)]
		[ProtoMember(10)]
		public List<SpecialOfferLotProtocolModel> lots;

		/// <summary>
		/// Each group is itself a list of condition entries, so conditions nest two lists deep:
		/// groups, then entries.
		/// </summary>
		[DataModelProperty(11, "sc", true, false, false, false)]
		[ProtoMember(11)]
		public List<SpecialOfferClientConditionProtocolModel> showCondition;

		[DataModelProperty(12, "t", false, false, false, false)]
		[ProtoMember(12)]
		public int type;

		[DataModelProperty(13, "e", true, false, false, false)]
		[ProtoMember(13)]
		public string events;

		/// <summary>
		/// This field is nullable so that an absent value differs from zero: protobuf-net writes
		/// nothing for null, but does write an explicit 0.
		/// </summary>
		[DataModelProperty(14, "cv", true, false, false, false)]
		[ProtoMember(14)]
		public int? startCounterValue;

		[DataModelProperty(15, "bu", false, false, false, false)]
		[ProtoMember(15)]
		public string buttonUrl;

		[DataModelProperty(16, "hn", false, false, false, false)]
		[ProtoMember(16)]
		public string hotNewsIconUrl;

		public SpecialOfferDescProtocolModel()
		{
		}

		public override string ToString()
		{
			// Strings are quoted while numbers are not. lots and showCondition print only their
			// list type names, and a null startCounterValue prints as nothing, e.g.
			// startCounterValue=, buttonUrl=''.
			return string.Concat(new object[] { "SpecialOfferDescProtocolModel{id=", this.id, ", startTime=", this.startTime, ", endTime=", this.endTime, ", headerTag='", this.headerTag, '\'', ", header2Tag='", this.header2Tag, '\'', ", urlImage='", this.urlImage, '\'', ", advertTag='", this.advertTag, '\'', ", advert2Tag='", this.advert2Tag, '\'', ", balanceType=", this.balanceType, ", lots=", this.lots, ", showCondition=", this.showCondition, ", type=", this.type, ", events='", this.events, '\'', ", startCounterValue=", this.startCounterValue, ", buttonUrl='", this.buttonUrl, '\'', ", hotNewsIconUrl='", this.hotNewsIconUrl, '\'', '}' });
		}
	}
}
