/*
 * Returns a rollback cost and whether a rollback is allowed, sent under the short keys "cost" and
 * "rb".
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetHeroTryCountResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// The field name and its key differ: rollbackUpdateCost travels as "cost" under tag 1.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "cost", false, false, false, false)]
		public int rollbackUpdateCost;

		[ProtoMember(2)]
		[DataModelProperty(2, "rb", false, false, false, false)]
		public bool canRollback;

		public GetHeroTryCountResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetHeroTryCountResponseProtocolModel{rollbackUpdateCost=",
				this.rollbackUpdateCost,
				", canRollback=",
				this.canRollback,
				'}'
			});
		}
	}
}
