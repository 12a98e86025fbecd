/*
 * Reports a group's new size as a partial response, with optional stars and reals counts under
 * protobuf-net tags 21 and 22.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(13), ProtoContract, Serializable]
	public sealed class PartialGroupExtendProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "sz", false, false, false, false), ProtoMember(20)]
		public int newSize;

		/// <summary>
		/// Nullable, so an unsent value stays null instead of 0 and prints as empty text.
		/// </summary>
		[DataModelProperty(21, "stars", true, false, false, false), ProtoMember(21)]
		public int? stars;

		[DataModelProperty(22, "reals", true, false, false, false), ProtoMember(22)]
		public int? reals;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialGroupExtendProtocolModel{newSize=",
				newSize,
				", stars=",
				stars,
				", reals=",
				reals,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
