/*
 * Holds a title promotion for a mail event: the place, the title level, the change in level and an
 * optional flag. It is stored as DataModel 31, and the base class includes it under protobuf tag
 * 1031. Unlike most payloads, its member tags start at 101 rather than 10 or 11.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(31)]
	[ProtoContract]
	public sealed class HeroMailEventDataEventTitlePromotedProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(101, "pl", false, false, false, false)]
		[ProtoMember(101)]
		public int place;
		
		[DataModelProperty(102, "lvl", false, false, false, false)]
		[ProtoMember(102)]
		public int titleLevel;
		
		[DataModelProperty(103, "dl", false, false, false, false)]
		[ProtoMember(103)]
		public int deltaLevel;
		
		/// <summary>
		/// Nullable, so protobuf-net writes nothing when it is null. ToString then prints maxTitle=
		/// with nothing after it, and a true value prints as True.
		/// </summary>
		[DataModelProperty(104, "top", true, false, false, false)]
		[ProtoMember(104)]
		public Nullable<bool> maxTitle;
		
		public override string ToString()
		{
			return "HeroMailEventDataEventTitlePromotedProtocolModel{" +
			       "place=" + place +
			       ", titleLevel=" + titleLevel +
			       ", deltaLevel=" + deltaLevel +
			       ", maxTitle=" + maxTitle +
			       "} " + base.ToString();
		}
	}
}
