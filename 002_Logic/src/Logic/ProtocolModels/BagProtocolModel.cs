/*
 * Adds a nullable SByte bag size to the item model; when size is null, ToString shows "size="
 * directly followed by "}".
 */
using System;

namespace Logic.ProtocolModels
{
	/**
	 * Сумка
	 */
	[DataModel(10), ProtoBuf.ProtoContract]
	public sealed class BagProtocolModel : ItemProtocolModel
	{
		public BagProtocolModel() : base()
		{
		}

		/**
		 * Размер
		 */
		[DataModelProperty(101, "size", true, false, false, false), ProtoBuf.ProtoMember(101, IsRequired = false)]
		public Nullable<SByte> size;

		public override string ToString()
		{
			return "BagProtocolModel{"
				+ "size=" + size
				+ "} " + base.ToString();
		}
	}
}
