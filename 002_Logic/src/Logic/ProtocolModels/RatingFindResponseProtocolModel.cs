/*
 * The result of a rating search: one page of rows with its page number, the page count and the
 * number of matches.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RatingFindResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<RatingDataProtocolModel> ratingPage;

		[DataModelProperty(2, "page", false, false, false, false), ProtoMember(2)]
		public int page;

		[DataModelProperty(3, "pages", false, false, false, false), ProtoMember(3)]
		public int totalPages;

		[DataModelProperty(4, "total", false, false, false, false), ProtoMember(4)]
		public int totalFound;

		public override string ToString()
		{
			// ratingPage prints as the List type name, not as its rows.
			return "RatingFindResponseProtocolModel{ratingPage=" + ratingPage + ", page=" + page + ", totalPages=" + totalPages + ", totalFound=" + totalFound + "}";
		}
	}
}
