/*
 * Rating list response with one nullable list of PromoEventRatingProtocolModel. The attribute key
 * is list, while the field name in code is ratingList.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventListRatingsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<PromoEventRatingProtocolModel> ratingList;

		public override string ToString()
		{
			return "PromoEventListRatingsResponseProtocolModel{ratingList=" + ratingList + "}";
		}
	}
}
