/*
 * Response record whose seven fields are all nullable: money, stars, item, itemLevel, workStart,
 * workLength and workType. Any of them may be absent, and a reader must check HasValue before
 * using one.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class WorkCancelResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "money", true, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public int? money;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "stars", true, false, false, false)]
		public int? stars;

		[DataModelProperty(3, "itm", true, false, false, false), global::ProtoBuf.ProtoMember(3)]
		public int? item;

		[DataModelProperty(4, "il", true, false, false, false), global::ProtoBuf.ProtoMember(4)]
		public int? itemLevel;

		[global::ProtoBuf.ProtoMember(5)]
		[DataModelProperty(5, "ws", true, false, false, false)]
		public int? workStart;

		[DataModelProperty(6, "wl", true, false, false, false), global::ProtoBuf.ProtoMember(6)]
		public int? workLength;

		/// <summary>
		/// workType is sbyte?, so it holds -128 to 127 or null, unlike the six int? fields before
		/// it.
		/// </summary>
		[DataModelProperty(7, "wt", true, false, false, false), global::ProtoBuf.ProtoMember(7)]
		public sbyte? workType;

		public WorkCancelResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// Each unset field prints as an empty value, so a response with only money 50 set
			// gives money=50, stars=, item= and so on.
			return "WorkCancelResponseProtocolModel{money=" + this.money + ", stars=" + this.stars + ", item=" + this.item + ", itemLevel=" + this.itemLevel + ", workStart=" + this.workStart + ", workLength=" + this.workLength + ", workType=" + this.workType + '}';
		}
	}
}
