/*
 * Response record wrapping one ItemProtocolModel under key item; ToString appends the item's own
 * ToString output, or nothing when item is null.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroFeResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "item", true, true, false, false)]
		public ItemProtocolModel item;

		public UpdateHeroFeResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroFeResponseProtocolModel{item=" + this.item + '}';
		}
	}
}
