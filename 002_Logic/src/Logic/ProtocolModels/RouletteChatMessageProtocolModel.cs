/*
 * Chat payload with an int hero id, a hero name and an optional prototype id, at protobuf-net tags
 * 1 to 3 with the keys id, n and pid.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class RouletteChatMessageProtocolModel : AbstractData
	{
		public RouletteChatMessageProtocolModel()
		{
		}

		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int heroId;

		[ProtoMember(2)]
		[DataModelProperty(2, "n", false, false, false, false)]
		public string heroName;

		/// <summary>
		/// Nullable, so a message with no prototype omits tag 3 and ToString prints "prototypeId="
		/// with nothing after it.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "pid", true, false, false, false)]
		public int? prototypeId;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"RouletteChatMessageProtocolModel{heroId=",
				this.heroId,
				", heroName='",
				this.heroName,
				'\'',
				", prototypeId=",
				this.prototypeId,
				'}'
			});
		}
	}
}
