/*
 * Request record naming one target by int targetId under the short key t. It has no other fields,
 * and targetId reads 0 when unset.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract, DataModel]
	public sealed class WarBuyMemberRequestProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1), DataModelProperty(1, "t", false, false, false, false)]
		public int targetId;

		public WarBuyMemberRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarBuyMemberRequestProtocolModel{targetId=" + this.targetId + '}';
		}
	}
}
