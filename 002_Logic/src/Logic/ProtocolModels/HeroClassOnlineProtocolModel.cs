/*
 * Holds three integers per hero class: an id, a total count and an online count, with the counts
 * sent under the single-letter keys t and o.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class HeroClassOnlineProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;

		[DataModelProperty(2, "t", false, false, false, false)]
		[ProtoMember(2)]
		public int total;

		/// <summary>
		/// A zero value is not written by default in protobuf-net and still reads back as 0.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "o", false, false, false, false)]
		public int online;

		public HeroClassOnlineProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroClassOnlineProtocolModel{id=",
				this.id,
				", total=",
				this.total,
				", online=",
				this.online,
				'}'
			});
		}
	}
}
