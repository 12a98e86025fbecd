/*
 * Request naming one black-list entry to remove by its int id under tag 1 and key "id".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteRemoveBlackListRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;

		public NoteRemoveBlackListRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteRemoveBlackListRequestProtocolModel{id=",
				this.id,
				'}'
			});
		}
	}
}
