/*
 * Shows a battle item icon that opens an item hint when tapped. Setting Item converts it into a
 * Logic.Item with makeItem, and that result supplies both the image resource and the hint content.
 * The hero class and level go into the hint together with a battle flag. BattleItemAccessor lets
 * tweens move the widget by X and Y.
 */
using Battle;
using Logic;
using TweenEngine;
using Common;

namespace Gui
{
	public class BattleItemAccessor : TweenAccessor<BattleItemWidget>
	{
		public override int GetValues(BattleItemWidget target, int tweenType, float[] returnValues)
		{
			returnValues[0] = target.X;
			returnValues[1] = target.Y;
			return 2;
		}
		
		public override void SetValues(BattleItemWidget target, int tweenType, float[] newValues)
		{
			target.X = (int)newValues[0];
			target.Y = (int)newValues[1];
		}
	}

	public class BattleItemWidget : Widget
	{
		// --- Fields ---
		[BindWidget("item_image")]
		ImageWidget _itemImage;
		[BindWidget("area_image")]
		TouchAreaWidget _areaImage;

		BattleItem _item;
		Logic.Item _commonItem;
		bool _horz_flip = false;
		
		int _heroClassId;
		int _heroLevel;
		// --------------
		public BattleItemWidget()
		{
			Tween.RegisterAccessor(typeof(BattleItemWidget), new BattleItemAccessor());
		}

		public Battle.BattleItem Item
		{
			get
			{
				return _item;
			}
			set
			{
				// Only a different item triggers makeItem and a refresh; makeItem is called on the
				// new value, so it must be non-null.
				if(_item != value)
				{
					_item = value;
					_commonItem = _item.makeItem();
					InvalidateData();
				}
			}
		}
		
		public bool HorzFlip
		{
			get
			{
				return this._horz_flip;
			}
			set
			{
				if(this._horz_flip != value)
				{
					this._horz_flip = value;
					
					this.InvalidateData();
				}
			}
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("BattleItemWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			this._areaImage.tapped += this._areaImage_longHold;
		}

		/// <summary>
		/// The hint parameters are built at tap time, so the latest hero class and level are used.
		/// </summary>
		private void _areaImage_longHold(TouchAreaWidget widget)
		{
			var p = new HintParams();
			p.SetParam("battle", true);
			p.SetParam("heroClassId", this._heroClassId);
			p.SetParam("heroLevel", this._heroLevel);
			
			var hintForm = ItemHintForm.Show(null, this._commonItem, p);
			hintForm.SetHintedPos(ScreenPos);
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			// The image id comes from the converted item's proto resource; without an item the
			// image is cleared.
			if (_item != null)
			{
				_itemImage.ImageId = Logic.ItemProto.getItemImageId(_commonItem.proto.resId);
				_itemImage.HorzFlip = _horz_flip;
			}
			else
			{
				_itemImage.ImageId = string.Empty;
			}
		}

		public void setHeroClass(int heroClassId)
		{
			this._heroClassId = heroClassId;
		}

		public void setHeroLevel(int heroLevel)
		{
			this._heroLevel = heroLevel;
		}
	}
}
