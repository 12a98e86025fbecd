/*
 * Action payload subtype holding an int state and a long nextStateTime at tags 101 and 102;
 * protobuf-net writes it under include tag 1110 of the base payload.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel(110)]
	public sealed class MechActionStateChangedDataProtocolModel : MechActionDataProtocolModel
	{
		public MechActionStateChangedDataProtocolModel()
		{
		}

		[DataModelProperty(101, "st", false, false, false, false)]
		[ProtoMember(101)]
		public int state;

		[ProtoMember(102)]
		[DataModelProperty(102, "sttm", false, false, false, false)]
		public long nextStateTime;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechActionStateChangedDataProtocolModel{state=",
				this.state,
				", nextStateTime=",
				this.nextStateTime,
				"} ",
				base.ToString()
			});
		}
	}
}
