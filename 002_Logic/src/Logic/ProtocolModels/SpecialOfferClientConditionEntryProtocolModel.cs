/*
 * One client condition entry: a signed-byte condition code plus an integer value, collected in
 * lists by SpecialOfferClientConditionProtocolModel.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferClientConditionEntryProtocolModel : AbstractData
	{
		/// <summary>
		/// Declared as sbyte, so any code must fit the range -128 to 127; protobuf-net encodes it
		/// as a varint like other integers.
		/// </summary>
		[DataModelProperty(1, "c", false, false, false, false)]
		[ProtoMember(1)]
		public sbyte condition;

		[DataModelProperty(2, "v", false, false, false, false)]
		[ProtoMember(2)]
		public int value;

		public SpecialOfferClientConditionEntryProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[] { "SpecialOfferClientConditionEntryProtocolModel{condition=", this.condition, ", value=", this.value, '}' });
		}
	}
}
