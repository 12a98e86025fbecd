/*
 * Result of a name check as two booleans. The uniqness field travels under key "nunq" and valid
 * under "valid", and both stay false when absent.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CheckPlayerNameResponseProtocolModel : AbstractData
	{
		public CheckPlayerNameResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CheckPlayerNameResponseProtocolModel{uniqness=" + uniqness + ", valid=" + valid + '}';
		}

		[DataModelProperty(1, "nunq", false, false, false, false)]
		[ProtoMember(1)]
		public bool uniqness;

		[ProtoMember(2)]
		[DataModelProperty(2, "valid", false, false, false, false)]
		public bool valid;
	}
}
