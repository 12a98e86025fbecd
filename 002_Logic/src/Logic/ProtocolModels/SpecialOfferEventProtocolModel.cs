/*
 * One event entry: a signed-byte mask and the list of special-offer ids it covers;
 * SpecialOfferEventsProtocolModel collects these entries.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferEventProtocolModel : AbstractData
	{
		/// <summary>
		/// Stored as sbyte, so the mask has eight bits and reads as negative whenever the top bit
		/// is set.
		/// </summary>
		[DataModelProperty(1, "m", false, false, false, false)]
		[ProtoMember(1)]
		public sbyte eventMask;

		[DataModelProperty(2, "l", false, false, false, false)]
		[ProtoMember(2)]
		public List<int> soIds;

		public SpecialOfferEventProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[] { "SpecialOfferEventProtocolModel{eventMask=", this.eventMask, ", soIds=", this.soIds, '}' });
		}
	}
}
