/*
 * Response record with a single bool? result that can be true, false or null. ToString prints
 * result=True, result=False, or result= for null.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroResetQuestsResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "res", true, false, false, false)]
		public bool? result;

		public UpdateHeroResetQuestsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroResetQuestsResponseProtocolModel{result=" + this.result + '}';
		}
	}
}
