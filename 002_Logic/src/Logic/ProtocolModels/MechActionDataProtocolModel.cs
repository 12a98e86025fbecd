/*
 * Base of the mech action payloads: protobuf-net writes subType at tag 1 and nests each subtype's
 * own fields under include tag 1001, 1006 or 1110.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	[ProtoInclude(1001, typeof(MechActionStartDataProtocolModel))]
	[ProtoInclude(1006, typeof(MechActionBuffRemoveDataProtocolModel))]
	[ProtoInclude(1110, typeof(MechActionStateChangedDataProtocolModel))]
	public class MechActionDataProtocolModel : AbstractData
	{
		public MechActionDataProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "type", false, false, false, true)]
		public int subType;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechActionDataProtocolModel{subType=",
				this.subType,
				'}'
			});
		}
	}
}
