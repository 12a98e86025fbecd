/*
 * Prototype data for amulet-type items: stat values, a linked ability id and a ring flag. It is
 * valid only for ITEM_AMULET, and its display name depends on which flags are set.
 */
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Logic
{
	public class AmuletProto : ItemProto
	{
		// directly filled data
		[PropertyBinder] public int str;
		[PropertyBinder] public int dex;
		[PropertyBinder] public int vit;
		[PropertyBinder] public int tal;
		[PropertyBinder] public int abilityId;
		[PropertyBinder] public bool ring;

		public AmuletProto()
		{ }

		public override bool isValidData()
		{
			return type == GameEnum.eItems.ITEM_AMULET;
		}

		#region properties

		public override string typeNameShort
		{
			get { return typeName; }
		}

		public override string typeName
		{
			// Precedence is artifact, then pet accessory, then ring, then plain amulet, so an
			// artifact ring is labelled as an artifact. typeNameShort returns the same text.
			get { return artifact
							? TextManager.Singleton.GetText("LABEL_ITEM_ARTIFACT")
							: petAccessory
								? TextManager.Singleton.GetText("LABEL_PET_ACCESSORY")
								: ring
									 ? TextManager.Singleton.GetText("LABEL_RING")
									 : TextManager.Singleton.GetText("LABEL_AMULET");
		}
		}

		#endregion
	}
}
