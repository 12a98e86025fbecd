/*
 * Holds a message addressed to a hero: the recipient's id and name, a header and a body. It is
 * stored as DataModel 13 under base include tag 1013.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(13)]
	[ProtoContract]
	public sealed class HeroMailEventDataMailProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "hid", false, false, false, false)]
		[ProtoMember(11)]
		public int recepientHeroId;
		
		[DataModelProperty(12, "n", false, false, false, false)]
		[ProtoMember(12)]
		public string recepientHeroName;
		
		[DataModelProperty(13, "hdr", false, false, false, false)]
		[ProtoMember(13)]
		public string header;
		
		[DataModelProperty(14, "msg", false, false, false, false)]
		[ProtoMember(14)]
		public string message;
		
		/// <summary>
		/// Puts the full header and message text into the result, so its length grows with the
		/// message. Null strings print as ''.
		/// </summary>
		public override string ToString()
		{
			return "HeroMailEventDataMailProtocolModel{" +
			       "recepientHeroId=" + recepientHeroId +
			       ", recepientHeroName='" + recepientHeroName + '\'' +
			       ", header='" + header + '\'' +
			       ", message='" + message + '\'' +
			       "} " + base.ToString();
		}
	}
}
