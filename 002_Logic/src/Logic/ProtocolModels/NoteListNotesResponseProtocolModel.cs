/*
 * Response for the notes list: money and stars totals, the NoteDataProtocolModel messages, a total
 * count and a long time, tagged 1 to 5.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteListNotesResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// money and stars are plain ints, so when they are absent from the stream they keep the
		/// default 0 instead of being null.
		/// </summary>
		[DataModelProperty(1, "money", false, false, false, false, "0")]
		[ProtoMember(1)]
		public int money;

		[ProtoMember(2)]
		[DataModelProperty(2, "stars", false, false, false, false, "0")]
		public int stars;

		/// <summary>
		/// Not created by the constructor; code reading it must allow for null.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "msgs", false, false, false, false)]
		public List<NoteDataProtocolModel> messages;

		[ProtoMember(4)]
		[DataModelProperty(4, "total", false, false, false, false)]
		public int total;

		[ProtoMember(5)]
		[DataModelProperty(5, "tm", false, false, false, false)]
		public long time;

		public NoteListNotesResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListNotesResponseProtocolModel{money=",
				this.money,
				", stars=",
				this.stars,
				", messages=",
				this.messages,
				", total=",
				this.total,
				", time=",
				this.time,
				'}'
			});
		}
	}
}
