/*
 * Pairs one integer id with a nested GroupEmblemProtocolModel message;
 * GetGroupEmblemResponseProtocolModel sends a list of these.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GroupEmblemDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int id;

		[DataModelProperty(2, "em", false, false, false, false)]
		[ProtoMember(2)]
		public GroupEmblemProtocolModel emblem;

		public GroupEmblemDataProtocolModel()
		{
		}

		/// <summary>
		/// emblem is printed through its own ToString, or as empty text when null.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GroupEmblemDataProtocolModel{id=",
				this.id,
				", emblem=",
				this.emblem,
				'}'
			});
		}
	}
}
