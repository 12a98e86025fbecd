/*
 * Pairs an optional numeric id with an optional string-keyed dictionary of ObjectValue entries
 * under key "hint". Both fields are nullable and carry the first flag true, so either one may be
 * absent after deserialization.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HintDataItemProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false)]
		public int? id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "hint", true, false, false, false)]
		public Dictionary<String, proto.protobuf.util.ObjectValue> hints;
		
		public override string ToString()
		{
			return "HintDataItemProtocolModel{" +
				"id=" + id +
				", hints=" + hints +
				"}";
		}
	}
}
