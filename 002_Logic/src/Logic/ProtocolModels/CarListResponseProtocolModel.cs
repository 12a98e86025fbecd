/*
 * Car list response holding the car models and an accelerate price; the car purchase response
 * embeds it whole.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarListResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// ToString prints this as the list's type name.
		/// </summary>
		[ProtoMember(1), DataModelProperty(1, "list")]
		public List<CarProtocolModel> list;
		
		[ProtoMember(2), DataModelProperty(2, "acc")]
		public int acceleratePrice;
		
		public CarListResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarListResponseProtocolModel{" +
				"list=" + list +
				", acceleratePrice=" + acceleratePrice +
				'}';
		}
	}
}
