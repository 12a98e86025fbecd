/*
 * Request for the notes list with four optional fields (skip offset, time, sort field, sort
 * order); each is nullable, so protobuf-net writes only the ones that are set.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteListNotesRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "skip", true, false, false, false, "0")]
		[ProtoMember(1)]
		public int? skip;

		/// <summary>
		/// sbyte keeps time, sortField and sortOrder within -128..127; widening the type changes
		/// the C# contract while the tag stays the same.
		/// </summary>
		[DataModelProperty(2, "time", true, false, false, false, "1")]
		[ProtoMember(2)]
		public sbyte? time;

		[ProtoMember(3)]
		[DataModelProperty(3, "sf", true, false, false, false, "0")]
		public sbyte? sortField;

		[ProtoMember(4)]
		[DataModelProperty(4, "so", true, false, false, false, "1")]
		public sbyte? sortOrder;

		public NoteListNotesRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListNotesRequestProtocolModel{skip=",
				this.skip,
				", time=",
				this.time,
				", sortField=",
				this.sortField,
				", sortOrder=",
				this.sortOrder,
				'}'
			});
		}
	}
}
