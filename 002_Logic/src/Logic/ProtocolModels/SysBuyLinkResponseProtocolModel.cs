/*
 * Response returning an integer credits value and a link string under tags 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class SysBuyLinkResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "cr", false, false, false, false)]
		[ProtoMember(1)]
		public int credits;
		[ProtoMember(2)]
		[DataModelProperty(2, "lnk", false, false, false, false)]
		public string link;
		public override string ToString()
		{
			// Example: credits 100 with a null link give
			// SysBuyLinkResponseProtocolModel{credits=100, link=''}.
			return string.Concat(new object[]
			{
				"SysBuyLinkResponseProtocolModel{credits=",
				this.credits,
				", link='",
				this.link,
				'\'',
				'}'
			});
		}
	}
}
