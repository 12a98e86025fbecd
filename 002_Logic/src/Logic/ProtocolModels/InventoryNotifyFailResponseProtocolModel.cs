/*
 * Failure notice that carries one 64-bit time value under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryNotifyFailResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// time is a long and not a long?, so it is never null; a missing value reads as 0.
		/// </summary>
		[DataModelProperty(1, "time", false, false, false, false), ProtoMember(1)]
		public long time;

		public override string ToString()
		{
			return "InventoryNotifyFailResponseProtocolModel{time=" + time + "}";
		}
	}
}
