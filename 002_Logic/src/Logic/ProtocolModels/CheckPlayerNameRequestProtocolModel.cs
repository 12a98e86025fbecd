/*
 * Request carrying one player name to be checked. ToString wraps the name in single quotes, so a
 * null name prints as name=''.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CheckPlayerNameRequestProtocolModel : AbstractData
	{
		public CheckPlayerNameRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CheckPlayerNameRequestProtocolModel{name='" + name + '\'' + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "name", false, false, false, false)]
		public string name;
	}
}
