/*
 * Protobuf contract wrapping a list of ActiveSnDataEntryProtocolModel entries.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ActiveSnDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "data", true, false, false, false), ProtoMember(1)]
		public List<ActiveSnDataEntryProtocolModel> data;

		public override string ToString()
		{
			// A List's own ToString gives its type name, not the entries.
			return "ActiveSnDataProtocolModel{data=" + data + "}";
		}
	}
}
