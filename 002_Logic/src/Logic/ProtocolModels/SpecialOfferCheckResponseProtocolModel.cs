/*
 * Response made of a needUpdate boolean under tag 1 and a full SpecialOfferListProtocolModel under
 * tag 2.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferCheckResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "a", false, false, false, false)]
		[ProtoMember(1)]
		public bool needUpdate;

		/// <summary>
		/// This is a nested message; when it is null, protobuf-net does not write it, and a reader
		/// leaves the field null.
		/// </summary>
		[DataModelProperty(2, "l", true, false, false, false)]
		[ProtoMember(2)]
		public SpecialOfferListProtocolModel newList;

		public SpecialOfferCheckResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[] { "SpecialOfferCheckResponseProtocolModel{needUpdate=", this.needUpdate, ", newList=", this.newList, '}' });
		}
	}
}
