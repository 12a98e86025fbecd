/*
 * Response page for the enemies list, shaped like the black-list and friends pages: total,
 * EnemyProtocolModel messages, skip and a long time.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteListEnemiesResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "total", false, false, false, false)]
		[ProtoMember(1)]
		public int total;

		/// <summary>
		/// May be null if no list is assigned; ToString shows only the List type name.
		/// </summary>
		[DataModelProperty(2, "msgs", false, false, false, false)]
		[ProtoMember(2)]
		public List<EnemyProtocolModel> messages;

		[ProtoMember(3)]
		[DataModelProperty(3, "skip", false, false, false, false)]
		public int skip;

		[DataModelProperty(4, "tm", false, false, false, false)]
		[ProtoMember(4)]
		public long time;

		public NoteListEnemiesResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListEnemiesResponseProtocolModel{total=",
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
