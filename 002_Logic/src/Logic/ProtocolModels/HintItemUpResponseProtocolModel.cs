/*
 * Protobuf response holding a dictionary from string keys to ObjectValue entries from
 * proto.protobuf.util; ToString shows the dictionary's type name.
 */
using System.Collections.Generic;
using ProtoBuf;
using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintItemUpResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "hint", true, false, false, false), ProtoMember(1)]
		public Dictionary<string, ObjectValue> hints;

		public override string ToString()
		{
			return "HintItemUpResponseProtocolModel{hints=" + hints + "}";
		}
	}
}
