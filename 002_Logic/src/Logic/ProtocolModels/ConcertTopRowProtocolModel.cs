/*
 * One row of a concert top table: a position, a name, an optional group id, an optional subgroup,
 * and a list of ints. Declaration order differs from tag order: name is tag 3 but is declared
 * before groupId at tag 2. This works because protobuf matches fields by tag.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertTopRowProtocolModel : AbstractData
	{
		public ConcertTopRowProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertTopRowProtocolModel{position=" + position + ", name='" + name + '\'' + ", groupId=" + groupId + ", subGroup=" + subGroup + ", team=" + team + '}';
		}

		[DataModelProperty(1, "pl", false, false, false, false)]
		[ProtoMember(1)]
		public int position;

		[ProtoMember(3)]
		[DataModelProperty(3, "n", true, false, false, false)]
		public string name;

		[DataModelProperty(2, "grId", true, false, false, false)]
		[ProtoMember(2)]
		public int? groupId;

		/// <summary>
		/// subGroup is a nullable int here, while the other concert models in this folder store it
		/// as an sbyte.
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "gsub", true, false, false, false)]
		public int? subGroup;

		[ProtoMember(5)]
		[DataModelProperty(5, "team", false, false, false, false)]
		public List<int> team;
	}
}
