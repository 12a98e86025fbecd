/*
 * Response record wrapping one UseResultProtocolModel under key useResult; ToString shows that
 * object's own text, or an empty value when it is null.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class WarBuyResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1), DataModelProperty(1, "useResult", true, true, false, false)]
		public UseResultProtocolModel useResult;

		public WarBuyResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarBuyResponseProtocolModel{useResult=" + this.useResult + '}';
		}
	}
}
