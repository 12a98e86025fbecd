/*
 * Six per-category int counters: acoustics, furniture, instruments, luxury, poster and safes, each
 * under its own tag.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class NextAvailableListResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// None of the six counters is nullable, so a missing category reads as 0 and cannot be
		/// distinguished from an explicit 0.
		/// </summary>
		[DataModelProperty(1, "acoustics", false, false, false, false), ProtoMember(1)]
		public int acoustics;

		[DataModelProperty(2, "furniture", false, false, false, false), ProtoMember(2)]
		public int furniture;

		[DataModelProperty(3, "instruments", false, false, false, false), ProtoMember(3)]
		public int instruments;

		[DataModelProperty(4, "luxury", false, false, false, false), ProtoMember(4)]
		public int luxury;

		[DataModelProperty(5, "poster", false, false, false, false), ProtoMember(5)]
		public int poster;

		[DataModelProperty(6, "safes", false, false, false, false), ProtoMember(6)]
		public int safes;

		/// <summary>
		/// To add a category, add a new field with the next unused tag, 7. Renumbering existing
		/// tags would break data that is already serialized.
		/// </summary>
		public override string ToString()
		{
			return "NextAvailableListResponseProtocolModel{acoustics=" + acoustics + ", furniture=" + furniture + ", instruments=" + instruments + ", luxury=" + luxury + ", poster=" + poster + ", safes=" + safes + "}";
		}
	}
}
