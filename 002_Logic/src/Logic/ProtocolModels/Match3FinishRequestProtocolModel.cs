/*
 * Match-3 finish request: a history list and a field list of ObjectValue entries, plus the final
 * score and coins.
 */
using System.Collections.Generic;
using ProtoBuf;
using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3FinishRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// Both lists hold untyped ObjectValue entries, so this class does not fix the shape of
		/// their contents.
		/// </summary>
		[DataModelProperty(1, "history", true, false, false, false), ProtoMember(1)]
		public List<ObjectValue> history;

		[DataModelProperty(2, "field", true, false, false, false), ProtoMember(2)]
		public List<ObjectValue> field;

		[DataModelProperty(3, "score", false, false, false, false), ProtoMember(3)]
		public int score;

		[DataModelProperty(4, "coins", false, false, false, false), ProtoMember(4)]
		public int coins;

		/// <summary>
		/// ToString prints the type names of both lists, not their contents.
		/// </summary>
		public override string ToString()
		{
			return "Match3FinishRequestProtocolModel{history=" + history + ", field=" + field + ", score=" + score + ", coins=" + coins + "}";
		}
	}
}
