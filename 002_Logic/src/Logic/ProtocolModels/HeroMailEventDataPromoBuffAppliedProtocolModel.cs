/*
 * Holds a buff applied through a promo for a mail event: the donator's id and name, an item id and
 * an optional target. It is stored as DataModel 30 under base include tag 1030, with the same
 * member tags 11 to 15 as DataModel 29.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(30)]
	[ProtoContract]
	public sealed class HeroMailEventDataPromoBuffAppliedProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "id", false, false, false, false)]
		[ProtoMember(11)]
		public int donatorId;
		
		[DataModelProperty(12, "n", false, false, false, false)]
		[ProtoMember(12)]
		public string donatorName;
		
		[DataModelProperty(13, "iid", false, false, false, false)]
		[ProtoMember(13)]
		public int itemId;

		[DataModelProperty(14, "tid", true, false, false, false)]
		[ProtoMember(14)]
		public Nullable<int> targetId;

		/// <summary>
		/// When targetName is null, ToString prints targetName='', just as it does for an empty
		/// string, so a log line cannot tell the two apart.
		/// </summary>
		[DataModelProperty(15, "tn", true, false, false, false)]
		[ProtoMember(15)]
		public string targetName;

		public override string ToString()
		{
			return "HeroMailEventDataPromoBuffAppliedProtocolModel{" +
			       "donatorId=" + donatorId +
			       ", donatorName='" + donatorName + '\'' +
			       ", itemId=" + itemId +
			       ", targetId=" + targetId +
			       ", targetName='" + targetName + '\'' +
			       "} " + base.ToString();
		}
	}
}
