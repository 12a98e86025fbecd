/*
 * Holds the newer join-request listing request: a nullable skip count and a request string, under
 * tags 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// List group join requests new version request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipListNewRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "skip", r: true, d: "0")]
		[ProtoMember(1)]
		public int? skip;
		
		[DataModelProperty(p: 2, n: "req", r: true)]
		[ProtoMember(2)]
		public string request;

		#endregion

		public override string ToString()
		{
			// The request is quoted, and both an empty string and null print as request=''.
			return "GroupMembershipListNewRequestProtocolModel{skip=" + skip + ", request='" + request + '\'' + '}';
		}
	}
}
