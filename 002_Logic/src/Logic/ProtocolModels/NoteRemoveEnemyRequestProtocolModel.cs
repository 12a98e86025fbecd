/*
 * Request to remove an enemy, holding a nullable enemyId under key "enemy", so it can be left out
 * of the stream.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class NoteRemoveEnemyRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "enemy", true, false, false, false, "0")]
		public int? enemyId;

		public NoteRemoveEnemyRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteRemoveEnemyRequestProtocolModel{enemyId=",
				this.enemyId,
				'}'
			});
		}
	}
}
