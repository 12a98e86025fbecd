/*
 * Holds one page of rating rows with its page number. Unlike the search reply, it carries no page
 * count or total.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RatingListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<RatingDataProtocolModel> ratingPage;

		[DataModelProperty(2, "page", false, false, false, false), ProtoMember(2)]
		public int page;

		public override string ToString()
		{
			return "RatingListResponseProtocolModel{ratingPage=" + ratingPage + ", page=" + page + "}";
		}
	}
}
