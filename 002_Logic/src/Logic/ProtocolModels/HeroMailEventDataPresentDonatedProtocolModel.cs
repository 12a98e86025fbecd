/*
 * Holds a donated present for a mail event: the donator's id and name, an item id, and an optional
 * target id and name. It is stored as DataModel 29 under base include tag 1029, and its fields and
 * tags match the DataModel 30 and 33 payloads.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(29)]
	[ProtoContract]
	public sealed class HeroMailEventDataPresentDonatedProtocolModel : HeroMailEventDataProtocolModel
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
		
		/// <summary>
		/// Nullable, so protobuf-net writes nothing for it when it is null.
		/// </summary>
		[DataModelProperty(14, "tid", true, false, false, false)]
		[ProtoMember(14)]
		public Nullable<int> targetId;
		
		[DataModelProperty(15, "tn", true, false, false, false)]
		[ProtoMember(15)]
		public string targetName;
		
		public override string ToString()
		{
			return "HeroMailEventDataPresentDonatedProtocolModel{" +
			       "donatorId=" + donatorId +
			       ", donatorName='" + donatorName + '\'' +
			       ", itemId=" + itemId +
			       ", targetId=" + targetId +
			       ", targetName='" + targetName + '\'' +
			       "} " + base.ToString();
		}
	}
}
