/*
 * Shows a special event prize: the item's name, its icon scaled for the screen and an optional
 * upgrade level with a glow. The proto is picked by Hint, and SetItem fills everything in one
 * call.
 */
using Common;
using Logic;
using UnityEngine;
namespace Gui
{
	[TypeName("special_prize")]
	public class EventSpecialPrizeWidget : Widget
	{
		[BindWidget("upgrade_level")]
		private TextWidget _lblUpgradeLevel;
		[BindWidget("item_name")]
		private TextWidget _lblItemName;
		[BindWidget("anim")]
		private EventSpecialPrizeLevelWidget _levelAnim;
		[BindWidget("image_place")]
		private ImageWidget _imagePlace;
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("SpecialPrize" + base.Hint + "Widget");
		}
		public void SetItem(ItemProto proto, int level)
		{
			this._lblItemName.Text = TextManager.Singleton.ParseAndFormat(proto.name);
			if (this._imagePlace != null)
			{
				string itemIconTag = GameRender.GetItemIconTag(proto.resId);
				Graphics.Image image = ResourceManager.Singleton.GetImage(itemIconTag);
				if (image != null)
				{
					this._imagePlace.Image = image;
					// On non-HD screens the icon is drawn at twice its frame size, for example a
					// 64x64 frame becomes 128x128.
					this._imagePlace.Size = image.FrameSize * ((!GuiScreenInfo.IsHd()) ? 2f : 1f);
					this._imagePlace.Visible = true;
				}
			}
			this._setLevel(level);
		}
		private void _setLevel(int level)
		{
			if (this._lblUpgradeLevel != null)
			{
				// Level 0 or below hides the level label and the animation, yet StartGlow still
				// runs with that level.
				this._lblUpgradeLevel.Visible = (level > 0);
			}
			if (this._levelAnim != null)
			{
				this._levelAnim.Visible = (level > 0);
				this._levelAnim.StartGlow(level);
			}
		}
	}
}
