/*
 * Holds a gift for a mail event: the donor's id and name, an item id and an optional target id and
 * name. It is stored as DataModel 33, which the base class includes under protobuf tag 1033.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(33)]
	[ProtoContract]
	public sealed class HeroMailEventDataGiftForVipProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "id", false, false, false, false)]
		[ProtoMember(11)]
		public int donorId;
		
		[DataModelProperty(12, "n", false, false, false, false)]
		[ProtoMember(12)]
		public string donorName;
		
		[DataModelProperty(13, "iid", false, false, false, false)]
		[ProtoMember(13)]
		public int itemId;
		
		/// <summary>
		/// Optional target. When targetId and targetName are null, ToString prints targetId= with
		/// nothing after it and targetName='', because C# concatenation turns null into empty text.
		/// </summary>
		[DataModelProperty(14, "tid", true, false, false, false)]
		[ProtoMember(14)]
		public Nullable<int> targetId;
		
		[DataModelProperty(15, "tn", true, false, false, false)]
		[ProtoMember(15)]
		public string targetName;
		
		public override string ToString()
		{
			return "HeroMailEventDataGiftForVipProtocolModel{" +
			       "donorId=" + donorId +
			       ", donorName='" + donorName + '\'' +
			       ", itemId=" + itemId +
			       ", targetId=" + targetId +
			       ", targetName='" + targetName + '\'' +
			       "} " + base.ToString();
		}
	}
}
