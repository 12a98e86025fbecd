/*
 * Holds a hero's id and name for a mail event, as DataModel 2 under base include tag 1002.
 * ToString quotes the name and appends the base subtype.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(2)]
	[ProtoContract]
	public sealed class HeroMailEventDataNewMemberProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "hid", false, false, false, false)]
		[ProtoMember(11)]
		public int heroId;
		
		[DataModelProperty(12, "n", false, false, false, false)]
		[ProtoMember(12)]
		public string heroName;
		
		public override string ToString()
		{
			return "HeroMailEventDataNewMemberProtocolModel{" +
			       "heroId=" + heroId +
			       ", heroName='" + heroName + '\'' +
			       "} " + base.ToString();
		}
	}
}
