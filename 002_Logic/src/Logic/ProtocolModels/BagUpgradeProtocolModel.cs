/*
 * Upgrade-side twin of the bag model, with the same tag 101 nullable size and DataModel(10). Its
 * ToString appends the base upgrade model's text after its own braces.
 */
using System.Xml.Serialization;
using System;

namespace Logic.ProtocolModels
{
	[DataModel(10), ProtoBuf.ProtoContract]
	public sealed class BagUpgradeProtocolModel : ItemUpgradeProtocolModel
	{
		public BagUpgradeProtocolModel() : base()
		{
		}

		/**
		 * Размер
		 */
		[DataModelProperty(101, "size", true, false, false, false), ProtoBuf.ProtoMember(101, IsRequired = false)]
		public Nullable<SByte> size;

		public override string ToString()
		{
			return "BagUpgradeProtocolModel{"
				+ "size=" + size
				+ "} " + base.ToString();
		}
	}
}
