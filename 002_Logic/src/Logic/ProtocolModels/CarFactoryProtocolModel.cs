/*
 * State of one car factory: id, level, upgrade timing, three resource counts, an unlocked flag,
 * and optional next-upgrade time and resource counts. The required fields are plain ints and a
 * bool, so absent values read as zero or false. The next-upgrade fields are nullable and print as
 * empty values in ToString when null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarFactoryProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id")]
		public int factoryId;

		[ProtoMember(2), DataModelProperty(2, "lvl")]
		public int level;

		[ProtoMember(3), DataModelProperty(3, "tm")]
		public int upgradeTime;

		[ProtoMember(4), DataModelProperty(4, "stm")]
		public int startUpgradeTime;

		[ProtoMember(5), DataModelProperty(5, "res1")]
		public int resource1Count;

		[ProtoMember(6), DataModelProperty(6, "res2")]
		public int resource2Count;

		[ProtoMember(7), DataModelProperty(7, "res3")]
		public int resource3Count;

		[ProtoMember(8), DataModelProperty(8, "ul")]
		public bool unlocked;

		/// <summary>
		/// Tags jump from 8 to 11; protobuf matches fields by number, so a new field must not reuse
		/// a number already taken here.
		/// </summary>
		[ProtoMember(11), DataModelProperty(11, "uptm", true)]
		public int? nextUpgradeTime;

		[ProtoMember(12), DataModelProperty(12, "upr1", true)]
		public int? nextUpgradeResource1Count;

		[ProtoMember(13), DataModelProperty(13, "upr2", true)]
		public int? nextUpgradeResource2Count;

		[ProtoMember(14), DataModelProperty(14, "upr3", true)]
		public int? nextUpgradeResource3Count;

		public CarFactoryProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CarFactoryProtocolModel{" +
				"factoryId=" + factoryId +
				", level=" + level +
				", upgradeTime=" + upgradeTime +
				", startUpgradeTime=" + startUpgradeTime +
				", resource1Count=" + resource1Count +
				", resource2Count=" + resource2Count +
				", resource3Count=" + resource3Count +
				", unlocked=" + unlocked +
				", nextUpgradeTime=" + nextUpgradeTime +
				", nextUpgradeResource1Count=" + nextUpgradeResource1Count +
				", nextUpgradeResource2Count=" + nextUpgradeResource2Count +
				", nextUpgradeResource3Count=" + nextUpgradeResource3Count +
				'}';
		}
	}
}
