/*
 * Carries only a title id for a mail event, as DataModel 37, which the base class includes under
 * protobuf tag 1037.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(37)]
	[ProtoContract]
	public sealed class HeroMailEventDataGroupTitleChangeProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "tid", false, false, false, false)]
		[ProtoMember(11)]
		public int titleId;

		public override string ToString()
		{
			return "HeroMailEventDataGroupTitleChangeProtocolModel{" +
			       "titleId=" + titleId +
			       "} " + base.ToString();
		}
	}
}
