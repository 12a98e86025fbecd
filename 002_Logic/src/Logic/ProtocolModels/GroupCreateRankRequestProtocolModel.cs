/*
 * Holds a rank-creation request with a name and a nullable policy, serialized under tags 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Rank creating request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupCreateRankRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "name", r: true)]
		[ProtoMember(1)]
		public string name; // required

		[DataModelProperty(p: 2, n: "policy", r: true, d: "0")]
		[ProtoMember(2)]
		public int? policy; // required

		#endregion

		public override string ToString()
		{
			// The name is wrapped in single quotes, so a null name prints as name=''.
			return "GroupCreateRankRequestProtocolModel{name='" + name + '\'' + ", policy=" + policy + '}';
		}
	}
}
