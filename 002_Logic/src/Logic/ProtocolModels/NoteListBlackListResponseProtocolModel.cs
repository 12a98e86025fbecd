/*
 * Response page for the black list: a total count, the BlackListProtocolModel entries, the skip
 * offset the page starts from and a long time value, tagged 1 to 4.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class NoteListBlackListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "total", false, false, false, false)]
		[ProtoMember(1)]
		public int total;

		/// <summary>
		/// Never initialized here, so it can be null; ToString prints the List's type name, not its
		/// entries.
		/// </summary>
		[DataModelProperty(2, "msgs", false, false, false, false)]
		[ProtoMember(2)]
		public List<BlackListProtocolModel> messages;

		[ProtoMember(3)]
		[DataModelProperty(3, "skip", false, false, false, false)]
		public int skip;

		[ProtoMember(4)]
		[DataModelProperty(4, "tm", false, false, false, false)]
		public long time;

		public NoteListBlackListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListBlackListResponseProtocolModel{total=",
				this.total,
				", messages=",
				this.messages,
				", skip=",
				this.skip,
				", time=",
				this.time,
				'}'
			});
		}
	}
}
