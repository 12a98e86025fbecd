/*
 * Action payload subtype that carries a list of buff ids at tag 101; protobuf-net nests it inside
 * the base MechActionDataProtocolModel message under include tag 1006.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel(6)]
	public sealed class MechActionBuffRemoveDataProtocolModel : MechActionDataProtocolModel
	{
		public MechActionBuffRemoveDataProtocolModel()
		{
		}

		[DataModelProperty(101, "buffs", true, false, false, false)]
		[ProtoMember(101)]
		public List<int> buffIds;

		public override string ToString()
		{
			// A List prints as its type name, not as its ids.
			return string.Concat(new object[]
			{
				"MechActionBuffRemoveDataProtocolModel{buffIds=",
				this.buffIds,
				"} ",
				base.ToString()
			});
		}
	}
}
