/*
 * Response carrying one int id under tag 1 and key "id", the same shape as the black-list remove
 * request.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteRemoveBlackListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int id;

		public NoteRemoveBlackListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteRemoveBlackListResponseProtocolModel{id=",
				this.id,
				'}'
			});
		}
	}
}
