/*
 * Holds a battle note with an optional sbyte attack result, an attack time as a long and an int
 * status, at protobuf-net tags 1 to 4 with the keys battle_note, res, atm and st.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class NoteDataProtocolModel : AbstractData
	{
		public NoteDataProtocolModel()
		{
		}

		[DataModelProperty(1, "battle_note", false, true, false, false)]
		[ProtoMember(1)]
		public HeroBattleNoteProtocolModel note;

		/// <summary>
		/// Nullable sbyte: an unset result stays distinct from 0, and a set value fits in -128 to
		/// 127.
		/// </summary>
		[DataModelProperty(2, "res", true, false, false, false)]
		[ProtoMember(2)]
		public sbyte? attackResult;

		[ProtoMember(3)]
		[DataModelProperty(3, "atm", false, false, false, false)]
		public long timeForAttack;

		[DataModelProperty(4, "st", false, false, false, false)]
		[ProtoMember(4)]
		public int status;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteDataProtocolModel{note=",
				this.note,
				", attackResult=",
				this.attackResult,
				", timeForAttack=",
				this.timeForAttack,
				", status=",
				this.status,
				'}'
			});
		}
	}
}
