/*
 * Returns group emblems as a list of records, each pairing an integer id with an emblem message.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetGroupEmblemResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Left null by the empty constructor when the message carries no emblems.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "em", false, false, false, false)]
		public List<GroupEmblemDataProtocolModel> emblems;

		public GetGroupEmblemResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "GetGroupEmblemResponseProtocolModel{emblems=" + this.emblems + '}';
		}
	}
}
