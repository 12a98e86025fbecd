/*
 * Plays the "gui_rewardfx" reward animation with a replaceable caption and icon. On construction
 * the animation is stopped and the bounds of the icon placeholder are measured, which SetIcon
 * later uses to scale the image. SetText builds a new text animation fitted against the template
 * text. SetIcon copies the image into a render texture placed over the placeholder. StartAnimation
 * restarts the animation and can call back on its last frame, and the built text objects are
 * released on destroy.
 */
using System;
using System.Collections.Generic;

using Animations;
using Geom2d;
using Graphics;
using Common;

namespace Gui
{

[TypeName("reward_effect_anim")]
class RewardEffectWidget : AnimationWidget
{
	private FormattedText mTextBuilder = null;
	private CAnimation mText = null;
	private Rect mImagePlacerSize = Rect.Empty;

	public RewardEffectWidget() : base()
	{
	}

	protected override void _OnConstructed()
	{
		Animation = "gui_rewardfx";
		base._OnConstructed();
		mAnimation.StopRoot();
		
		// If the icon placeholder or its child is missing, mImagePlacerSize stays Empty.
		ISymbol iconSymbol = AnimObject.FindChild("icon");
		if (iconSymbol != null)
		{
			iconSymbol = iconSymbol.GetChild(0);
			if (iconSymbol != null)
				mImagePlacerSize = iconSymbol.GetBounds(AnimObject.Root, Matrix2D.identity, true);
		}
	}

	protected override void _OnDestroying()
	{
		if (mText != null)
		{
			mText.Detach();
			mText.Clear();
			mText = null;
		}
		if (mTextBuilder != null)
		{
			mTextBuilder.Clear();
			mTextBuilder = null;
		}
		base._OnDestroying();
	}
	
	public void StartAnimation(Action onFinish)
	{
		mAnimation.RestartRoot();
		if (onFinish != null)
		{
			// Attached at the root's total frame count, so the callback fires when the animation
			// ends.
			mAnimation.AttachCommand(SearchPath.Root, mAnimation.FindChild(SearchPath.Root).TotalFrames,
				new CommandRTDelegate(delegate(ISymbol s) { onFinish.Invoke(); return true; }));
		}
	}
	
	public void SetText(string text)
	{
		if (mTextBuilder == null)
		{
			mTextBuilder = new FormattedText();
			mTextBuilder.WordWrap = false;
			mTextBuilder.DefaultColor = UnityEngine.Color.black;
			mTextBuilder.DefaultBorderColor = UnityEngine.Color.white;
			mTextBuilder.DefaultFont = ResourceManager.Singleton.GetFont("tahoma_bold_18_border_smooth");
		}
		
		if (mText != null)
		{
			mText.Detach();
			mText.Clear();
			mText = null;
		}
		
		ISymbol textSymbol = mAnimation.FindChild(new SearchPath("text", 1));
		textSymbol = textSymbol.GetChild(0);
		
		ITextSymbol templateTextSymbol = textSymbol as ITextSymbol;
		
		// The template's own text is measured first as sz0. The transform maps that size onto the
		// template text box grown by Inflate with half its width and height. The new text is then
		// centered within sz0's width, so a 100-wide template and 60-wide text give an x offset of
		// 20.
		mTextBuilder.SetText(templateTextSymbol.Text);
		Size sz0 = mTextBuilder.GetTextSize();

		mTextBuilder.SetText(text);
		Size sz1 = mTextBuilder.GetTextSize();
		Matrix2D textMat = (templateTextSymbol != null)
			? Matrix2D.MapRectToRect(
				new Rect(0, 0, sz0.width, sz0.height),
				new Rect(0, 0,
				templateTextSymbol.TextBoxWidth, templateTextSymbol.TextBoxHeight).
				Inflate(templateTextSymbol.TextBoxWidth * 0.5f, templateTextSymbol.TextBoxHeight * 0.5f))
			: Matrix2D.identity;

		List<ImageRect> il = ListPool<ImageRect>.Instance.Allocate();
		mTextBuilder.PushToSequence(il, new Rect((sz0.width-sz1.width)*0.5f, 0.0f, sz1.width, sz1.height));
		mText = CAnimation.ImageList2Animation(il, textMat);
		// The pooled list is returned as soon as the animation has been built from it.
		ListPool<ImageRect>.Instance.Free(ref il);

		if (mAnimation != null)
		{
			mAnimation.ReplaceAnimation(textSymbol, mText);
		}
	}
	
	public void SetIcon(string imageId)
	{
		ITextureRect iconImage = ResourceManager.Singleton.GetImage(imageId);
		if (iconImage != null)
		{
			AnimObject.RestartRoot();
			ISymbol imagePlacer = AnimObject.FindChild("icon");
			bool iconImageFreed = false;
			if (imagePlacer != null)
			{
				imagePlacer = imagePlacer.GetChild(0);
				if (imagePlacer != null)
				{
					RenderTextureRect renderRect = RenderManager.Instance.GetRenderTextureRect(RTClass.ATLASED, iconImage.Width, iconImage.Height, "battle-reward-item");
					RenderManager.Instance.ScheduleImageEffect(iconImage, renderRect, true, new CopyTechique(), 0);
					// The image is released once its copy is scheduled, or further down when no
					// placeholder exists, so each loaded image is released once.
					iconImage.Release();

					const float MAX_ICON_SIZE = 0.4f;
					const float OVERSCALE = 2.0f;
					// Takes the larger of the width and height ratios, times 0.4 times 2, doubled
					// again on non-HD screens. For example, a 100 px image in a 250 px wide
					// placeholder gives 0.4 * 0.8 = 0.32, or 0.64 on a non-HD screen.
					float scale = Math.Max(iconImage.Width / mImagePlacerSize.Width, iconImage.Height / mImagePlacerSize.Height) * MAX_ICON_SIZE * OVERSCALE;
					if (!GuiScreenInfo.IsHd())
						scale *= 2.0f;
					// px centers the scaled icon horizontally, so scale 0.32 gives 0.34. py
					// subtracts 1.5 times half the scale, giving 0.5 - 0.24 = 0.26.
					float px = (1.0f-scale)*0.5f*1.0f;
					float py = 0.5f-scale*0.5f*
						// Small hack to keep at approx vertical screen center
						1.5f;
					ReplaceImage(imagePlacer, renderRect, CustomSymbolPlacement.FILL_RECT_WITH_ASPECT, new Geom2d.Vector(px, py), scale);

					iconImageFreed = true;
				}
			}
			if (!iconImageFreed)
				iconImage.Release();
		}
	}
}

}
