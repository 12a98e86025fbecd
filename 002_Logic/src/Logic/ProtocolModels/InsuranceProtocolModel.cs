/*
 * Describes one insurance option: a type code, a percent, and two parallel integer lists for days
 * and cost. The shown code does not check that days and cost have the same length or that percent
 * stays within any range.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class InsuranceProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "t", false, false, false, false)]
		public sbyte type;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "percent", false, false, false, false)]
		public int percent;
		
		/// <summary>
		/// Kept as a separate list from cost. Code that pairs entries by index should check both
		/// counts before reading.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "days", false, false, false, false)]
		public List<int> days;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "cost", false, false, false, false)]
		public List<int> cost;
		
		public override string ToString()
		{
			return "InsuranceProtocolModel{" +
				"type=" + type +
				", percent=" + percent +
				", days=" + days +
				", cost=" + cost +
				"}";
		}
	}
}
