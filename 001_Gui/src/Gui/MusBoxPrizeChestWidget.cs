/*
 * Shows the super-prize chest animation with a header text, a description text and the item image.
 * On construction it measures the chest at frame 1 to set the view rect, then plays it once. Init
 * renders both texts into image animations scaled to fit the template text boxes, puts those
 * animations in place of the text boxes, and copies the item image into a render texture that
 * replaces the item symbol. Deinit detaches the text animations, and both Init and destruction
 * call it.
 */
using System;
using System.Collections.Generic;
using Animations;
using Common;
using Geom2d;
using Graphics;

namespace Gui
{
	[TypeName("prize_chest")]
	class MusBoxPrizeChestWidget : AnimationWidget
	{
		/// <summary>
		/// These hold the text animations built by Init so that Deinit can detach and clear them
		/// later.
		/// </summary>
		private Animations.CAnimation headerAnim;
		private Animations.CAnimation bodyAnim;
		
		public MusBoxPrizeChestWidget() : base() {}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			if (mAnimation != null)
			{
				ISymbol root = mAnimation.FindChild(SearchPath.Root);
				if (root != null)
				{
					// Frame 1 is applied and updated before measuring, so the bounding box comes
					// from that frame. The box is then offset by (20, 50).
					root.CurrentFrame = 1;
					mAnimation.Update();
					
					Rect rect = mAnimation.GetChildBBox(String.Empty);
					rect.Offset(20, 50);
					ViewRect = rect;
	
					root.CurrentFrame = 1;
					mAnimation.Update();
					
					root.Play(0, false);
				}
			}
		}

		protected override void _OnDestroy()
		{
			Deinit();
			base._OnDestroy();
		}
			
		public void Init(string text1, string text2, ITextureRect itemImage)
		{
			// Deinit runs first, so calling Init again detaches the text animations left from the
			// previous call.
			Deinit();

			ResetAnimation();
			
			SearchPath tf1Path = new Animations.SearchPath("label_description");
			SearchPath tf2Path = new Animations.SearchPath("textid_m3_use_description");
			
			ITextSymbol text_box1 = mAnimation.FindChild(tf1Path).GetTextInterface;
			ITextSymbol text_box2 = mAnimation.FindChild(tf2Path).GetTextInterface;
			
			List<ImageRect> image_rects1 = new List<ImageRect>();
			List<ImageRect> image_rects2 = new List<ImageRect>();
			
			float font1_scale = 1, font2_scale = 1;
			FormattedText format_text = new FormattedText();
			format_text.WordWrap = false;
			format_text.DefaultBorderColor = UnityEngine.Color.black;
			
			format_text.DefaultColor = text_box1.TextColor;
			format_text.DefaultFont = ResourceManager.Singleton.GetFont("tahoma_bold_18_border_smooth");
			format_text.SetText(text1);
			// The header scale only shrinks, never grows. For example, text 200 wide in a 150 wide
			// box gives a scale of 0.75.
			font1_scale = System.Math.Min(font1_scale, text_box1.TextBoxWidth / format_text.GetTextSize().width);
			
			// The huge layout rect keeps the text from being clipped here, because fitting is done
			// later by the scale matrices.
			format_text.PushToSequence(image_rects1, new Rect(0, 0, 100000, 100000));
			
			format_text.DefaultColor = text_box2.TextColor;
			format_text.DefaultFont = ResourceManager.Singleton.GetFont("tahoma_bold_14_border_smooth");
			format_text.SetText(text2);
			// The description is limited by both height and width, and the smaller ratio wins.
			font2_scale = System.Math.Min(font2_scale, text_box2.TextBoxHeight / format_text.GetTextSize().height);
			font2_scale = System.Math.Min(font2_scale, text_box2.TextBoxWidth / format_text.GetTextSize().width);
			
			format_text.PushToSequence(image_rects2, new Rect(0, 0, 100000, 100000));
			format_text.Clear();
			
			headerAnim = Animations.CAnimation.ImageList2Animation(image_rects1, Matrix2D.Scale(font1_scale));
			// Besides the scale, the description is offset by -30 on y.
			bodyAnim =  Animations.CAnimation.ImageList2Animation(image_rects2, Animations.Matrix2D.TranslateScale(0, -30, font2_scale, font2_scale));
			
			mAnimation.QueryInterface<Animations.CAnimation>().ReplaceAnimation(tf1Path, headerAnim);
			mAnimation.QueryInterface<Animations.CAnimation>().ReplaceAnimation(tf2Path, bodyAnim);
			
			// The item image is copied into a dedicated render texture through a scheduled copy
			// effect, and then the source image is released.
			RenderTextureRect kk = RenderManager.Instance.GetRenderTextureRect(RTClass.RT_SINGLE_A, itemImage.Width, itemImage.Height, "super-prize-chest-item");
			RenderManager.Instance.ScheduleImageEffect(itemImage, kk, true, new CopyTechique());
			itemImage.Release();
			
			// The item symbol gets a void color transform before its first child is replaced by
			// the copied image.
			mAnimation.FindChild(new SearchPath("item")).CurColorModifier = new ColorModifier(ColorTransform.VoidTransform);
			ReplaceImage(mAnimation.FindChild(new SearchPath("item")).GetChild(0), kk, CustomSymbolPlacement.FILL_RECT, new Geom2d.Vector(-0.1f, 0), 1.0f);
			kk.Release();
		}
		
		private void Deinit()
		{
			if (headerAnim != null)
			{
				headerAnim.Detach();
				headerAnim.Clear();
			}
			
			if (bodyAnim != null)
			{
				bodyAnim.Detach();
				bodyAnim.Clear();
			}
		}
	}
}
