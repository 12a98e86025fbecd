/*
 * Response carrying per-offer counters as a list of SpecialOfferCounterResponseProtocolModel
 * items, each with an offer id and a value.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferCounterListResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// An empty list writes no bytes under tag 1, so a reader gets null here rather than an
		/// empty list.
		/// </summary>
		[DataModelProperty(1, "l", false, false, false, false)]
		[ProtoMember(1)]
		public List<SpecialOfferCounterResponseProtocolModel> listCounters;

		public SpecialOfferCounterListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("SpecialOfferCounterListResponseProtocolModel{listCounters=", this.listCounters, '}');
		}
	}
}
