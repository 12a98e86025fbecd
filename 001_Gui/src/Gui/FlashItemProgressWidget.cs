/*
 * Drives an item upgrade progress bar on a 0–1000 scale, built on AnimationProgressbar and a
 * vector animation. _OnConstructed sets the animation name and progress node and starts the
 * sub-symbols. It also copies the animation's level text style into _levelLabel and hides the
 * bonus effect and the widget. initUpgradeProgress sets the bar at once, while animateProgress
 * tweens it; on success, onProgressEnd plays the level-up clip. Both paths write the level through
 * _setLevel, and ReplaceText renders that text as geometry placed under the amount symbol.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Graphics;
using Logic;
using Animations;
using Geom2d;
using Common;
using TweenEngine;

namespace Gui
{
	/// <summary>
	/// Прогресс бар для item. Анимируется как 'progressbar', только в инициализации задаются тексты и картинки.
	/// </summary>
	[TypeNameAttribute("flash_item_progress")]
	public class FlashItemProgressWidget: AnimationProgressbar
	{
		[BindWidgetAttribute("value_anim")]
		private Hud.ValueAnimationWidget _valueAnim;

		[BindWidgetAttribute("hint_area_tap")]
		protected TouchAreaWidget	_hintAreaTap;
		protected override void	_ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("FlashItemProgressWidget");
		}

		protected override void _OnConstructed()
		{
			// Called here so the registration comes before any Tween.To on this widget in
			// animateProgress.
			FlashItemProgressTweenAsseccor.Register();
			// Assigned before base._OnConstructed so both values are already set when the base
			// runs.
			Animation = "gui_lab_upgrade_bar";
			NodeForProgress = "progress_upgrade";
			base._OnConstructed();
			if (_hintAreaTap != null)
			{
				_hintAreaTap.tapped += _HandleHintAreaTap;
			}
			ResetAnimation(null);

			// If no animation exists after the reset, the rest of the setup is skipped, including
			// the label style copy and hiding the widget.
			if (mAnimation == null)
				return;

			var root = mAnimation.FindChild(SearchPath.Root);
			if (root != null)
			{
				root.CurrentFrame = 1;
				root.Play(0, false);
			}
			var levelUpgrade = mAnimation.FindChild(mLevelUpgrade);
			if (levelUpgrade != null)
				levelUpgrade.Play(0, false);
			var upgradeBar = mAnimation.FindChild(mUpgradeBar);
			if (upgradeBar != null)
			{
				// When the upgrade bar reaches its last frame, this command calls Play(0, false)
				// on it again.
				mAnimation.AttachCommand(mUpgradeBar, upgradeBar.TotalFrames, new CommandRTDelegate(symbol => {
					symbol.Play(0, false);
					return false;
				}));
				upgradeBar.Play(0, false);
			}
			var amount = mAnimation.FindChild(mLevelLabel);
			// The level text takes its color, font name, size and bold flag from the text symbol
			// in the animation, so the replaced text keeps the same look.
			var tl = amount.GetTextInterface;
			_levelLabel.WordWrap = false;
			_levelLabel.DefaultColor = tl.TextColor;
			_levelLabel.DefaultFont = ResourceManager.Singleton.GetFont(tl.FontName, tl.FontSize, tl.Bold, true);

			_doShowX_Number(xNumberState.None);

			Visible = false;
		}

		protected void _HandleHintAreaTap(TouchAreaWidget hintArea)
		{
			var hintForm = Logic.HintHelper.createHintForm(hintArea, null);
			{ // Title
				var label = hintForm.addText(string.Empty, HorzAlign.Left, UnityEngine.Color.black, 12, true);
				label.TextId = "LAB_UPGRADE_PROGRESS_HINT_TITLE";
				hintForm.addSpace(10); // Add space to separate right side text
			}
			{
				// Progress is shown out of 1000; for example, 250 gives "250/1000".
				string val = _curUpgradeProgress+"/"+1000;
				hintForm.addText(
					TextManager.Singleton.ParseAndFormat("LAB_UPGRADE_PROGRESS_HINT", _curUpgradeChance, val),
					HorzAlign.Right, UnityEngine.Color.black, 12, false
				);
			}
		}

		// Public methods ---------------------------------------------
		public void		initUpgradeProgress(int cur, int nextLevel, int chance)
		{
			_curUpgradeProgress = cur;
			_curUpgradeChance = chance;
			// Stored progress is converted to a bar fraction; for example, cur 250 gives 0.25.
			_setProgress(_curUpgradeProgress / 1000f);
			_setLevel(nextLevel);
			_doShowX_Number(xNumberState.None);
		}

		public void		animateProgress(Item item, bool success, int level, int cur, int delta, int multiplier)
		{
			xNumberState xState = xNumberState.None;
			// Thresholds, checked from the highest down: 3 gives x2, 5 gives x4, 8 or more gives
			// x8, and below 2 shows nothing.
			if(multiplier >= 8)
				xState = xNumberState.x8;
			else if(multiplier >= 4)
				xState = xNumberState.x4;
			else if(multiplier >= 2)
				xState = xNumberState.x2;

			_curUpgradeProgress = cur;
			// Stops any tween still running on this widget so the new one does not compete with
			// it.
			TweenManagerAccessor.Manager().KillTarget(this);
			if(success)
			{
				// On success the shown delta is what remained to 1000; for example, upr 700 gives
				// 300.
				delta = 1000 - item.upr;
				// Duration is capped at 0.3 and shrinks as the bar fills; for example, mProgress
				// 0.9 gives 0.1.
				float progressDelta = Math.Min(0.3f, 1f - mProgress);
				Tween.To(this, 1, progressDelta)
					.Target(1f)
					.Start(TweenManagerAccessor.Manager())
					.SetCallback(delegate(int type, IBaseTween source)
					{
						if (type == TweenCallback.COMPLETE)
						{
							onProgressEnd(level);
						}
					});
			}
			else
			{
				Tween.To(this, 1, 0.3f)
					.Target(_curUpgradeProgress / 1000f)
					.Start(TweenManagerAccessor.Manager());
			}

			var upgradeBar = mAnimation.FindChild(mUpgradeBar);
			if (upgradeBar != null)
				upgradeBar.Play(1, false);
			if (delta > 0)
			{
				// The multiplier badge is shown only on failure and only when the delta is
				// positive.
				if(!success && xState != xNumberState.None)
					_doShowX_Number(xState);
				_valueAnim.AnimateChange(delta);
			}
		}

		private void onProgressEnd(int level)
		{
			// Progress is set to 1.01, just above the full value of 1, before the level-up clip
			// plays.
			_setProgress(1.01f);
			var levelUpgrade = mAnimation.FindChild(mLevelUpgrade);
			if (levelUpgrade != null)
			{
				levelUpgrade.CurLabel = "start";
				levelUpgrade.Play(1, false);
			}
			_setLevel(level);
		}

		private void _setLevel(int level)
		{
			_levelLabel.SetText("+"+level);
			float scale	= 0.43f;
			float shiftX = -3f;
			float shiftY = -3f;
			// The new level text goes under the amount symbol at 0.43 of the label's scale,
			// shifted by -3 on each axis.
			ReplaceText(mAmount.fullPath, "label_level", _levelLabel, false, scale, shiftX, shiftY );
		}

		private void ReplaceText(string sPath, string textLabelName, FormattedText text, bool flip, float fCustomScale, float fCustomShiftX, float fCustomShiftY)
		{
			// Scales the target label's transform and centers the text at the origin. It then
			// moves the text to the middle of the label's text box and swaps in new geometry.
			Size textSize = text.GetTextSize();

			SearchPath targetLabel = new SearchPath(sPath + "." + textLabelName, 1);

			ISymbol engine = mAnimation.FindChild(targetLabel);
			ITextSymbol label = engine.GetTextInterface;
			Matrix2D m = engine.Transform;
			float sx = m.m00, sy = m.m11;

			// Custom scale per-symbol
			sx *= fCustomScale;
			sy *= fCustomScale;

			// Custom scale per-instance (big and small labels)
			m.SetScale(sx, sy);
			List<ImageRect> sequence = ListPool<ImageRect>.Instance.Allocate();
			// The origin of minus half the text size centers the text; the 10000 bounds keep the
			// layout from clipping it.
			text.PushToSequence(sequence, new Geom2d.Rect(-textSize.Width/2f, -textSize.Height/2f, 10000f, 10000f));

			// Dividing by the scale turns the offset into the scaled space; for example, a text
			// box width of 40, shift -3 and sx 0.43 give (20 − 3) / 0.43 ≈ 39.5.
			m = m.Mult(Matrix2D.Translate((label.TextBoxWidth * 0.5f + fCustomShiftX) / sx, (label.TextBoxHeight * 0.5f + fCustomShiftY) / sy));
			if (flip)
				m.AddScaleRight(-1f, 1f);

			// remove previous geometry
			ISymbol geometry = mAnimation.FindChild(new SearchPath(sPath+".geometry", 1));
			if (geometry != null)
			{
				mAnimation.DeattachChild(geometry);
				CAnimation.Clear(geometry);
				geometry = null;
			}

			CAnimation anim = CAnimation.ImageList2Animation(sequence, m);
			mAnimation.AddChildTo(new SearchPath(sPath, 1), false, anim, false);

			// The pooled list is returned once the animation has been built from it.
			ListPool<ImageRect>.Instance.Free(ref sequence);
		}

		public enum xNumberState
		{
			None,
			x2,
			x4,
			x8
		}

		private SearchPath mLevelUpgrade =		new SearchPath("level_upgrade", 1);
		private SearchPath mAmount =			new SearchPath("level_upgrade.amount", 1);
		private SearchPath mLevelLabel =		new SearchPath("level_upgrade.amount.label_level", 1);
		private SearchPath mUpgradeBar =		new SearchPath("upgrade_bar", 1);
		private SearchPath mEffectBonus =		new SearchPath("effect_bonus", 1);
		private SearchPath mX_Number = 			new SearchPath("effect_bonus.x_number", 1);
		private FormattedText _levelLabel =		new FormattedText();

		/// <summary>
		/// Sets the bar directly, with no tween.
		/// </summary>
		private void _setProgress(float val)
		{
			mProgress = val;
			RefreshProgress();
		}

		private void _doShowX_Number(xNumberState xState)
		{
			if(mAnimation == null)
				return;
			var x_effectBonus = mAnimation.FindChild(mEffectBonus);
			var x_number = mAnimation.FindChild(mX_Number);
			if(x_effectBonus == null || x_number == null)
				return;

			bool isVisible = (xState != xNumberState.None);
			// The effect plays with 1 when a multiplier is shown and 0 otherwise; x_number then
			// jumps to the label that matches the state.
			x_effectBonus.Play((sbyte)(isVisible ? 1 : 0), false);
			x_number.Play(0, false);
			if(isVisible)
			{
				x_effectBonus.CurLabel = "start";
				switch(xState)
				{
					case xNumberState.x2:
						x_number.CurLabel = "x2";
						break;
					case xNumberState.x4:
						x_number.CurLabel = "x4";
						break;
					case xNumberState.x8:
						x_number.CurLabel = "x8";
						break;
				}
			}
			x_number.Visible = isVisible;
		}

		/// <summary>
		/// Raw progress on the 0–1000 scale; it is divided by 1000 for the bar and shown as-is in
		/// the hint.
		/// </summary>
		private int _curUpgradeProgress = 0;
		private int _curUpgradeChance = 0;
	}
}
