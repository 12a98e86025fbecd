/*
 * Holds one collection mini-game as a protobuf message: a turn count, a small signed looks value,
 * the collection id and two integer lists, field and bonuses.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class CollectionMiniGameProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "turns", false, false, false, false)]
		public int turnsCount;

		/// <summary>
		/// As an sbyte, looks holds only -128 to 127.
		/// </summary>
		[DataModelProperty(2, "looks", false, false, false, false)]
		[ProtoMember(2)]
		public sbyte looks;

		[ProtoMember(3)]
		[DataModelProperty(3, "cid", false, false, false, false)]
		public int collectionId;

		/// <summary>
		/// The empty constructor leaves field and bonuses null, so a message that carries no
		/// elements deserializes with these lists still null.
		/// </summary>
		[DataModelProperty(4, "field", false, false, false, false)]
		[ProtoMember(4)]
		public List<int> field;

		[ProtoMember(5)]
		[DataModelProperty(5, "bonuses", false, false, false, false)]
		public List<int> bonuses;

		public CollectionMiniGameProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"CollectionMiniGameProtocolModel{turnsCount=",
				this.turnsCount,
				", looks=",
				this.looks,
				", collectionId=",
				this.collectionId,
				", field=",
				this.field,
				", bonuses=",
				this.bonuses,
				'}'
			});
		}
	}
}
