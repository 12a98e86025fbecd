/*
 * Reports a group's attack region and next state change time as a partial response. Both values
 * are nullable, so either one can be left unsent.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(14), ProtoContract, Serializable]
	public sealed class PartialGroupRegionProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "mapid", true, false, false, false), ProtoMember(20)]
		public int?attackRegionId;

		[DataModelProperty(21, "mapls", true, false, false, false), ProtoMember(21)]
		public int?nextStateChangeTime;

		public override string ToString()
		{
			// A null value prints as nothing; when only the time is set, the output reads
			// attackRegionId=, nextStateChangeTime=5.
			object[] args = new object[]
			{
				"PartialGroupRegionProtocolModel{attackRegionId=",
				attackRegionId,
				", nextStateChangeTime=",
				nextStateChangeTime,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
