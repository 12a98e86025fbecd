/*
 * Car factory list response holding the factory models along with a resource price and an
 * accelerate price.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarFactoryListResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// ToString prints the list's type name rather than each factory, since List&lt;T&gt; does
		/// not override ToString.
		/// </summary>
		[ProtoMember(1), DataModelProperty(1, "list")]
		public List<CarFactoryProtocolModel> list;
		
		[ProtoMember(2), DataModelProperty(2, "rp")]
		public int resourcePrice;
		
		[ProtoMember(3), DataModelProperty(3, "acc")]
		public int acceleratePrice;
		
		public CarFactoryListResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarFactoryListResponseProtocolModel{" +
				"list=" + list +
				", resourcePrice=" + resourcePrice +
				", acceleratePrice=" + acceleratePrice +
				'}';
		}
	}
}
