/*
 * Response for removing an enemy; the field is enemyHeroId in C# but its DataModelProperty key is
 * "id".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteRemoveEnemyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int enemyHeroId;

		public NoteRemoveEnemyResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteRemoveEnemyResponseProtocolModel{enemyHeroId=",
				this.enemyHeroId,
				'}'
			});
		}
	}
}
