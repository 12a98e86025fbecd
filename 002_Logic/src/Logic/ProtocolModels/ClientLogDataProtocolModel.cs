/*
 * Holds one client log entry for serialization: an operation tag string, an optional value, two
 * optional integer parameters and optional extra text; UpdateHeroLogRequestProtocolModel sends a
 * list of these.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class ClientLogDataProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "t", false, false, false, false)]
		public string opType;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "v", true, false, false, false)]
		public int? value;

		[DataModelProperty(3, "p1", true, false, false, false), global::ProtoBuf.ProtoMember(3)]
		public int? param1;

		[DataModelProperty(4, "p2", true, false, false, false), global::ProtoBuf.ProtoMember(4)]
		public int? param2;

		[DataModelProperty(5, "ext", true, false, false, false), global::ProtoBuf.ProtoMember(5)]
		public string commentExt;

		public ClientLogDataProtocolModel()
		{
		}

		public override string ToString()
		{
			// Null strings and unset nullable ints concatenate as empty text, so an entry with
			// only opType "x" set prints opType='x', value=, param1= and so on.
			return "ClientLogDataProtocolModel{opType='" + this.opType + '\'' + ", value=" + this.value + ", param1=" + this.param1 + ", param2=" + this.param2 + ", commentExt='" + this.commentExt + '\'' + '}';
		}
	}
}
