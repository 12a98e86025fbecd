/*
 * Holds a single integer cost as a protobuf response.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetHeroClassChangeCostResponceProtocolModel : AbstractData
	{
		/// <summary>
		/// protobuf-net leaves a zero int off the wire by default, so a cost of 0 and a missing
		/// cost both read back as 0.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "cost", false, false, false, false)]
		public int cost;

		public GetHeroClassChangeCostResponceProtocolModel()
		{
		}

		public override string ToString()
		{
			return "GetHeroClassChangeCostResponceProtocolModel{cost=" + this.cost + '}';
		}
	}
}
