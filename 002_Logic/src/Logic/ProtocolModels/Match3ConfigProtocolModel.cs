/*
 * Full Match-3 configuration: a main settings block, three lists of Match3DataProtocolModel rows,
 * and a list of bonus definitions.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3ConfigProtocolModel : AbstractData
	{
		[DataModelProperty(1, "main", true, false, false, false), ProtoMember(1)]
		public Match3MainProtocolModel main;

		/// <summary>
		/// The match, color and combo lists share one element type, so only their tag (2, 3 or 4)
		/// distinguishes them on the wire. Swapping tags would silently swap the lists when data is
		/// read.
		/// </summary>
		[DataModelProperty(2, "match", true, false, false, false), ProtoMember(2)]
		public List<Match3DataProtocolModel> match;

		[DataModelProperty(3, "color", true, false, false, false), ProtoMember(3)]
		public List<Match3DataProtocolModel> color;

		[DataModelProperty(4, "combo", true, false, false, false), ProtoMember(4)]
		public List<Match3DataProtocolModel> combo;

		[DataModelProperty(5, "bonus", true, false, false, false), ProtoMember(5)]
		public List<Match3BonusDataProtocolModel> bonus;

		public override string ToString()
		{
			return "Match3ConfigProtocolModel{main=" + main + ", match=" + match + ", color=" + color + ", combo=" + combo + ", bonus=" + bonus + "}";
		}
	}
}
