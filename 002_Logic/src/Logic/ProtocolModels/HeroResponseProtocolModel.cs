/*
 * Wraps a list of PartialResponseProtocolModel entries under tag 1 with key "_n". When the list is
 * null it serializes as absent, and ToString shows an empty value after "response=".
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HeroResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "_n", true, false, false, false)]
		public List<PartialResponseProtocolModel> response;
		
		public override string ToString()
		{
			return "HeroResponseProtocolModel{response=" + response + "}";
		}
	}
}
