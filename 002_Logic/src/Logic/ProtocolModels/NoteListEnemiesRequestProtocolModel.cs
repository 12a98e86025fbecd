/*
 * Request holding an optional skip offset for the enemies list; a null skip is not written by
 * protobuf-net and prints as empty in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteListEnemiesRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "skip", true, false, false, false, "0")]
		public int? skip;

		public NoteListEnemiesRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListEnemiesRequestProtocolModel{skip=",
				this.skip,
				'}'
			});
		}
	}
}
