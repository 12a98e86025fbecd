/*
 * Carries a single string-keyed dictionary of ObjectValue entries under tag 1 and key "hint". Here
 * the first flag is false, unlike the same dictionary in HintDataItemProtocolModel and
 * ItemProtocolModel.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HintDataProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "hint", false, false, false, false)]
		public Dictionary<String, proto.protobuf.util.ObjectValue> hints;
		
		public override string ToString()
		{
			return "HintDataProtocolModel{hints=" + hints + "}";
		}
	}
}
