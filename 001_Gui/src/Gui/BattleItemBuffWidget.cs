/*
 * Shows an item buff icon. init stores the proto and its resource id, OnUpdateData builds the
 * image path under the items folder, and a tap shows the buff hint for the stored proto.
 */
using Battle;
using Logic;

namespace Gui
{
	public class BattleItemBuffWidget : Widget
	{
		[BindWidget("item_image")]
		ImageWidget _itemImage;
		[BindWidget("buff_touch")]
		TouchAreaWidget _buffTouch;

		[BindAttribute("items_path")]
		string _itemsPath = string.Empty;

		string _itemResId = string.Empty;

		ItemProto _buffProto;
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("BattleItemBuffWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_buffTouch.tapped += (a) =>
			{
				HintHelper.showBuffHint(_buffProto, _buffTouch, null);
			};
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();
			
			if (!string.IsNullOrEmpty(_itemResId))
			{
				_itemImage.ImageId = _itemsPath + "/" + _itemResId;
			}
			else
			{
				_itemImage.ImageId = string.Empty;
			}
		}

		public void init(ItemProto buffProto)
		{
			// A null proto keeps the previous resource id while the stored hint proto becomes
			// null.
			if (buffProto != null)
			{
				_itemResId = buffProto.resId;
			}
			
			_buffProto = buffProto;
			
			InvalidateData();
		}
	}
}
