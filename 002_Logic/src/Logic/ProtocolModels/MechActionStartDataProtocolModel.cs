/*
 * Start payload for a mech action that carries one field model at tag 101; protobuf-net nests it
 * under include tag 1001 of the base payload.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(1)]
	[ProtoContract]
	public sealed class MechActionStartDataProtocolModel : MechActionDataProtocolModel
	{
		public MechActionStartDataProtocolModel()
		{
		}

		[ProtoMember(101)]
		[DataModelProperty(101, "field", false, true, false, false)]
		public MechFieldProtocolModel field;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechActionStartDataProtocolModel{field=",
				this.field,
				"} ",
				base.ToString()
			});
		}
	}
}
