/*
 * Car resource purchase request naming the resource, the factory and a count, each a plain int
 * that reads as zero when absent from the message.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class CarResourceBuyRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "rid")]
		public int resourceId;

		[ProtoMember(2), DataModelProperty(2, "fid")]
		public int factoryId;

		[ProtoMember(3), DataModelProperty(3, "c")]
		public int count;

		public CarResourceBuyRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CarResourceBuyRequestProtocolModel{" +
				"resourceId=" + resourceId +
				", factoryId=" + factoryId +
				", count=" + count +
				'}';
		}
	}
}
