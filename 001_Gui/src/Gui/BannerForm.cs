/*
 * Shows the downloaded StatisticsManager banner as a form that slides into view, opens its landing
 * and store links when tapped, and releases the banner texture when it closes. It destroys itself
 * at once when no downloaded texture exists.
 */
using System;

using UnityEngine;

using Geom2d;
using Graphics;

using Ext.MarketingStatistics;
using Gui.Animation;

using Common.Logger;

namespace Gui
{
	public class BannerForm: Form
	{
		[BindWidget("banner")] private ImageWidget _banner;
		[BindWidget("touch_area")] private TouchAreaWidget _touchArea;
		[BindWidget("banner_anim")] private AnimableWidget _animation;
		[BindWidget("button_close")] private CloseButtonWidget _close;

		#region logging
		private static Logger _log = Logger.Get(typeof(BannerForm));
		#endregion loggings

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("BannerForm");

			// Popup-format banners are shown as a tool form.
			if(StatisticsManager.Banner != null && StatisticsManager.Banner.Format == BannerInfo.BannerFormat.Popup)
			{
				FormType = Form.Type.Tool;
			}
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			if(_touchArea != null)
			{
				_touchArea.tapped += _OnTap;
			}

			// Without a downloaded texture the form removes itself, and _OnDestroy still runs the
			// texture release.
			if(StatisticsManager.Banner == null || !StatisticsManager.Banner.wasDownloaded || StatisticsManager.Banner.BannerTexture == null)
			{
				Destroy();
				return;
			}

			_initBanner();
			
			TweenGroupProto proto = _constructAnimation();

			_animation.StopAnimation();
			_animation.SetAnimation(proto);
			// During the slide the close button is hidden and taps are ignored; both come back
			// when the animation completes.
			_animation.animationStarted += w => { _animation.Visible = true; _close.Visible = false; _touchArea.WantTouches = false; };
			_animation.animationCompleted += w => { _close.Visible = true; _touchArea.WantTouches = true;  };
			_animation.StartAnimation();
		}

		/// <summary>
		/// A queue that first sets the banner's shift upward by its own height, then runs a
		/// one-second Shift tween.
		/// </summary>
		private TweenGroupProto _constructAnimation()
		{
			TweenGroupProto queue = new TweenQueueProto();

			var setter = new SetTweenProto();
			queue.childs.AddLast(setter);

			setter.tweenTarget = TweenTarget.Shift;
			setter.targetValues = new float[] { 0f, -_banner.Rect.Height };

			SimpleTweenProto tween = new SimpleTweenProto();
			queue.childs.AddLast(tween);
			
			tween.tweenTarget = TweenTarget.Shift;
			tween.length = 1f;
		
			return queue;
		}

		private void _initBanner()
		{
			var banner = StatisticsManager.Banner.BannerTexture;
			_banner.Image = new Graphics.Image(banner);
			var rect = new Geom2d.Rect(0f, 0f, banner.Width, banner.Height);

			// Caps the size while keeping the aspect ratio, e.g. 4096x1024 becomes 2048x512 and
			// 1600x2000 becomes 1228.8x1536.
			var ar = rect.Width / rect.Height;
			if(rect.Width > 2048f)
			{
				rect.Width = 2048f;
				rect.Height = rect.Width / ar;
			}

			if(rect.Height > 1536f)
			{
				rect.Height = 1536f;
				rect.Width = rect.Height * ar;
			}

			var ofs = _close.AnchorOffset;
			// Moves the close button sideways by half the difference between the banner width and
			// its own width.
			ofs.Offset((rect.Width - _close.Width) / 2f, 0f);
			_close.AnchorOffset = ofs;

			_banner.Rect = rect;
		}
		
		private void _OnTap(TouchAreaWidget w)
		{
			// Both links are used when both are set: the landing URL is requested, then the store
			// URL opens externally.
			if(!String.IsNullOrEmpty(StatisticsManager.Banner.LandingUrl))
			{
				GameCore.WwwDownloader.download(StatisticsManager.Banner.LandingUrl, true);
			}

			if(!String.IsNullOrEmpty(StatisticsManager.Banner.StoreUrl))
			{
				Application.OpenURL(StatisticsManager.Banner.StoreUrl);
			}

			Destroy();
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();

			if(StatisticsManager.Banner != null)
			{
				StatisticsManager.Banner.ReleaseTexture();
			}
		}
	}
}
