/*
 * Holds a concert id and status for nesting inside a concert change. It derives from AbstractData,
 * not from the partial response base, so ToString adds no base text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class PartialConcertDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int concertId;

		[DataModelProperty(2, "st", false, false, false, false), ProtoMember(2)]
		public int status;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialConcertDataProtocolModel{concertId=",
				concertId,
				", status=",
				status,
				'}'
			};
			return string.Concat(args);
		}
	}
}
