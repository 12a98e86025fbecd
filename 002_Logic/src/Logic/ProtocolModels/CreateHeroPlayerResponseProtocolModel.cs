/*
 * Result of hero creation: the hero id as an int under key "hid" and an optional name string under
 * "name".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CreateHeroPlayerResponseProtocolModel : AbstractData
	{
		public CreateHeroPlayerResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CreateHeroPlayerResponseProtocolModel{heroId=" + heroId + ", name='" + name + '\'' + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "hid", false, false, false, false)]
		public int heroId;

		[DataModelProperty(2, "name", true, false, false, false)]
		[ProtoMember(2)]
		public string name;
	}
}
