/*
 * Lists event titles as a partial response, along with the current title level and the event id,
 * under protobuf-net tags 100 to 102.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(31), ProtoContract, Serializable]
	public sealed class PartialEventTitlesProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(100, "lvl", false, false, false, false), ProtoMember(100)]
		public int curTitleLevel;

		[DataModelProperty(101, "eid", false, false, false, false), ProtoMember(101)]
		public int eventId;

		/// <summary>
		/// Can be null. ToString shows only the list's type name, never the titles themselves.
		/// </summary>
		[DataModelProperty(102, "titles", true, false, false, false), ProtoMember(102)]
		public List<EventTitleProtocolModel> titles;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialEventTitlesProtocolModel{curTitleLevel=",
				curTitleLevel,
				", eventId=",
				eventId,
				", titles=",
				titles,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
