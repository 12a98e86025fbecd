/*
 * Response describing stem-cell jars: a list of integers plus slotCount, fillTime, slotPrice and
 * acceleratePrice, under tags 1 to 5.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class StemCellJarsListResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// slotCount is sent as its own field rather than taken from the length of this list.
		/// </summary>
		[DataModelProperty(1, "list", false, false, false, false)]
		[ProtoMember(1)]
		public List<int> list;
		[ProtoMember(2)]
		[DataModelProperty(2, "sc", false, false, false, false)]
		public int slotCount;
		[ProtoMember(3)]
		[DataModelProperty(3, "ft", false, false, false, false)]
		public int fillTime;
		[ProtoMember(4)]
		[DataModelProperty(4, "sp", false, false, false, false)]
		public int slotPrice;
		[DataModelProperty(5, "ap", false, false, false, false)]
		[ProtoMember(5)]
		public int acceleratePrice;
		public override string ToString()
		{
			// Numbers print bare and a null list prints nothing, so a fresh instance gives {list=,
			// slotCount=0, fillTime=0, slotPrice=0, acceleratePrice=0}.
			return string.Concat(new object[]
			{
				"StemCellJarsListResponseProtocolModel{list=",
				this.list,
				", slotCount=",
				this.slotCount,
				", fillTime=",
				this.fillTime,
				", slotPrice=",
				this.slotPrice,
				", acceleratePrice=",
				this.acceleratePrice,
				'}'
			});
		}
	}
}
