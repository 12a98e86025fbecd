/*
 * Club item that is usable whenever its prototype resolves to a ClubItemProto.
 */
namespace Logic
{
	public class ClubItem : Item
	{
		public ClubItem() : base(GameEnum.eItems.ITEM_CLUB)
		{ }

		public override bool canUse()
		{
			ClubItemProto cp = proto as ClubItemProto;
			return cp != null;
		}
	}
}
