using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Group entity modification.
	/// Response: server sends the modification cost to client. 
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupModifyResponseProtocolModel : AbstractData
	{
		#region Model

		/// <summary>
		/// Cost of the modification in reals, as charged by the server.
		/// </summary>
		[DataModelProperty(p: 1, n: "reals")]
		[ProtoMember(1)]
		public int realsCost;

		#endregion

		public override string ToString()
		{
			return "GroupModifyResponseProtocolModel{realsCost=" + realsCost + '}';
		}
	}
}
