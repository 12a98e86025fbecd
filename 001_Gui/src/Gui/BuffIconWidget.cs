/*
 * Shows a buff's icon over a background loaded from the "BuffIconWidget" prototype. A tap shows a
 * hint only while hints are enabled. Disabling hints also turns off touch handling on the widget
 * and on its touch area.
 */
namespace Gui
{
	public sealed class BuffIconWidget : Widget
	{
        const string BUFF_IMAGE_PREFIX = "textures/items/";
		[BindWidget("image_bg")]
		ImageWidget _bgImage;

		[BindWidget("image_buff")]
		ImageWidget _buffImage;

		[BindWidget("buff_touch")]
		TouchAreaWidget _buffTouch;

		Logic.Buff _buff;
		bool _isToxic = false;
		bool _showHint = true;


		public BuffIconWidget() {}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("BuffIconWidget");
		}

		public void setShowHint(bool flag)
		{
			_showHint = flag;
			ConsumeTouches = _showHint;
			WantTouches = _showHint;
			if (_buffTouch != null)
			{
				_buffTouch.WantTouches = _showHint;
				_buffTouch.ConsumeTouches = _showHint;
			}
		}

		public void setShowBakground(bool flag)
		{
			_bgImage.Visible = flag;
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			setShowHint(true);
			_buffTouch.tapped += (TouchAreaWidget a) =>
			{
				if (_showHint)
				{
					Logic.HintHelper.showBuffHint(_buff, _buffTouch, null);
				}
			};
		}
		/// <summary>
		/// Must be called with a non-null buff, because its proto is dereferenced. Background frame
		/// 1 marks a toxic buff and frame 0 a normal one.
		/// </summary>
		public void SetBuff(Logic.Buff buff, bool toxic)
		{
			_buff = buff;
			_isToxic = toxic;
			// The image id is the prefix followed by the resource id, for example
			// "textures/items/" + resId.
			_buffImage.ImageId = BUFF_IMAGE_PREFIX + _buff.proto.resId;
			_bgImage.ImageFrame = (uint)(_isToxic ? 1 : 0);
		}

	}
}
