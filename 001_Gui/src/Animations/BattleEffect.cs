/*
 * Shows a floating battle number (damage, crit, miss, heal, block or pet ability) as an animation.
 * Construct picks the animation by type and attaches an end-frame command that stops it, and the
 * effect stays hidden and paused until Start. Start rebuilds the number's glyph geometry inside
 * the "num" part and plays from the beginning. For BLOCK, it also adds localized block text and a
 * command at the "start" label. That command tweens Value toward EndValue through
 * BattleEffectAccessor, and each tween step rebuilds the displayed number.
 */
using Animations;
using Gui;
using System.Collections.Generic;
using System;
using TweenEngine;

namespace Animations
{
	public class BattleEffectAccessor : TweenAccessor<BattleEffect>
	{
		public BattleEffectAccessor () : base()
		{
		}

		/// <summary>
		/// Exposes Value as the only tweened component, written to slot 0, and returns the count 1.
		/// </summary>
		public override int GetValues (BattleEffect target, int tweenType, float[] returnValues)
		{
			returnValues[0] = target.Value;
			return 1;
		}

		public override void SetValues (BattleEffect target, int tweenType, float[] newValues)
		{
			// Truncates the tweened float, so 12.7 shows as 12 and the number steps in whole
			// units.
			target.Value = (int) newValues[0];
		}
	}


	public class BattleEffect : AnimationObject
	{
		public enum Type
		{
			EMPTY,
			DAMAGE,
			DAMAGE_CRIT,
			MISS,
			HEAL,
			BLOCK,
			PET_ABILITY
		}

		public BattleEffect()
		{
			// Registered in every constructor call, so tweens on any BattleEffect find the
			// accessor.
			Tween.RegisterAccessor(typeof(BattleEffect), new BattleEffectAccessor());
		}

		public int Value
		{
			get 
			{ 
				return _value; 
			}
			set 
			{
				_value = value;
				// Positive values get a leading plus sign, for example 5 becomes "+5" while -3 and
				// 0 stay "-3" and "0"; the glyphs are then rebuilt at once.
				mText.SetText (_value > 0 ? "+" + _value.ToString() : _value.ToString());
				setNumText ();
			}
		}

		// Слует значение так, как оно указано.
		public int EndValue
		{
			get 
			{ 
				return _endValue; 
			}
			set 
			{
				_endValue = value;
			}
		}

		public Type EffectType
		{
			get 
			{ 
				return mEffectType; 
			}
			set 
			{ 
				mEffectType = value; 
			}
		}

		public FormattedText Text
		{
			get 
			{ 
				return mText; 
			}
		}

		public override bool Deconstruct()
		{
			mEffectType = Type.EMPTY;
			mText.Clear ();
			return base.Deconstruct ();
		}

		public void Construct(Type effectType)
		{
			if (IsConstructed)
				Deconstruct();
			
			mEffectType = effectType;

			string aniName;
			// Type.EMPTY and any unlisted value map to an empty animation name.
			switch (effectType)
			{
			case Type.DAMAGE:
				aniName = "damage";
				break;
			case Type.DAMAGE_CRIT:
				aniName = "damage_crit";
				break;
			case Type.MISS:
				aniName = "damage_miss";
				break;
			case Type.HEAL:
				aniName = "damage_heal";
				break;
			case Type.BLOCK:
				aniName = "damage_block";
				break;
			case Type.PET_ABILITY:
				aniName = "pet_ability";
				break;
			default:
				aniName = string.Empty;
				break;
			}
			mAnimation = AniManager.Instantiate (aniName);

			if (mAnimation != null)
			{
				// Runs at the root's last frame, stops playback and clears the active flag so that
				// IsActive turns false when the effect finishes.
				mAnimation.AttachCommand (SearchPath.Root, mAnimation.Root.TotalFrames, new CommandRTDelegate(delegate(ISymbol symbol)
				    {
						Log.d ("Effect Stop");
						symbol.Play (0, true);
						mIsInActiveState = false;
						return false;
					}));
				Visible = false;
				IsPlaying = false;

				const string NUM_TEXT_NAME = "num.text";
				SearchPath numTextPath = new SearchPath (NUM_TEXT_NAME);
				ISymbol numText = mAnimation.FindChild (numTextPath);
				// The number text takes its default color and font from the animation's own
				// num.text symbol, so the rebuilt glyphs match what was authored.
				if (numText != null && numText.GetTextInterface != null)
				{
					ITextSymbol text = numText.GetTextInterface;
					Text.DefaultColor = text.TextColor;
					Text.DefaultFont = ResourceManager.Singleton.GetFont (text.FontName, text.FontSize, text.Bold, true);
				}
			}
			mText.WordWrap = false;

		}

		private const string START_LABEL = "start";

		/// <summary>
		/// Construct must have produced an animation first, because mAnimation is used here without
		/// a null check; the text is rebuilt before the position and flip are set.
		/// </summary>
		public void Start (float x, float y, bool flip = false)
		{
			RefreshText (flip);

			X = x;
			Y = y;
			Flip = flip;
			Visible = true;
			IsPlaying = true;
			mAnimation.ResetAndSetSpeed (1);

			mIsInActiveState = true;
		}

		public bool IsActive 
		{
			get 
			{ 
				return IsConstructed && mIsInActiveState;
			}
		}

		private const float CHANGE_TIME = 0.4f;


		private void ReplaceText (string sPath, FormattedText text, bool flip, float fCustomScale, float fCustomShiftY)
		{
			// Rebuilds a text part as image geometry: it measures the text, lays the glyphs out
			// centred on the origin, and places them at the centre of the authored text box.
			Geom2d.Size size = text.GetTextSize ();

			SearchPath p = new SearchPath (sPath + ".text");
			ISymbol textItem = mAnimation.FindChild (p);
			ITextSymbol symbol = textItem.GetTextInterface;
			Animations.Matrix2D resTransform = textItem.Transform;
			float fResScaleX = resTransform.m00;
			float fResScaleY = resTransform.m11;
			fResScaleX *= fCustomScale;
			fResScaleY *= fCustomScale;
			// The authored symbol scale is multiplied by the custom factor, for example 1.0 × 0.6
			// gives 0.6 for the block label.
			resTransform.SetScale (fResScaleX, fResScaleY); 
			
			List<Graphics.ImageRect> sequence = ListPool<Graphics.ImageRect>.Instance.Allocate();
			text.PushToSequence (sequence, new Geom2d.Rect (-size.Width / 2, -size.Height / 2, 10000, 10000));
			// The offset is divided by the scale because it is applied after scaling; a box 80
			// wide at scale 0.4 gives 80 × 0.5 / 0.4 = 100.
			resTransform = resTransform.Mult (Animations.Matrix2D.Translate 
			                                  (symbol.TextBoxWidth * 0.5f / fResScaleX,
			                                   (symbol.TextBoxHeight * 0.5f + fCustomShiftY) / fResScaleY));
			if (flip)
				resTransform.AddScaleRight (-1.0f, 1.0f);
			
			string geometryGame = sPath + ".geometry";
			var geometry = mAnimation.FindChild (new SearchPath (geometryGame));
			if (geometry != null)
			{
				// Any existing sPath.geometry child is detached and cleared before the new image
				// animation is added under sPath.
				mAnimation.DeattachChild (geometry);
				CAnimation.Clear (geometry);
				geometry = null;
			}
			
			CAnimation anim = CAnimation.ImageList2Animation (sequence, resTransform);
			mAnimation.AddChildTo (new SearchPath (sPath), false, anim, false);
			ListPool<Graphics.ImageRect>.Instance.Free (ref sequence);
		}

		private void RefreshText(bool flip)
		{
			// Stored so that later Value changes, which rebuild the number through setNumText,
			// keep the same mirroring.
			_flip = flip;

			List<Graphics.ImageRect> sequence = ListPool<Graphics.ImageRect>.Instance.Allocate ();

			setNumText ();

			if (mEffectType == Type.BLOCK)
			{
				const string BLOCK_TEXT_NAME = "block.text";
				SearchPath blockTextPath = new SearchPath (BLOCK_TEXT_NAME);
				ISymbol blockText = mAnimation.FindChild (blockTextPath);

				int startLabelPos = mAnimation.GetLabelPosition(START_LABEL);
				if(startLabelPos >= 0)
				{
					// At the "start" label, a 0.4-second sine-out tween moves Value to _endValue;
					// the command returns true, unlike the end-frame command.
					mAnimation.AttachCommand(SearchPath.Root, startLabelPos, new CommandRTDelegate(delegate(ISymbol symbol) {
						if (mEffectType == Type.BLOCK) 
						{
							Tween.To (this, 0, CHANGE_TIME)
								.Target (_endValue)
								.Ease (Equations.Sine.OUT)
								.Start (TweenManagerAccessor.Manager ());
						}
						return true;
					}));
				}

				if (blockText != null && blockText.GetTextInterface != null)
				{
					ITextSymbol symbol = blockText.GetTextInterface;

					FormattedText BlockText = new FormattedText (Common.TextManager.Singleton.GetText("BATTLE_BLOCK"));
					BlockText.WordWrap = false;
					BlockText.DefaultColor = symbol.TextColor;
					BlockText.DefaultFont = ResourceManager.Singleton.GetFont (symbol.FontName, symbol.FontSize, symbol.Bold, true);
					
					float fCustomScale = 0.6f; // ! ScaleHack
					float fCustomShiftY = 0.0f;
					ReplaceText ("block", BlockText, _flip, fCustomScale, fCustomShiftY);
					BlockText.ClearParagraphs ();
				}
			}
			ListPool<Graphics.ImageRect>.Instance.Free (ref sequence);
		}

		private void setNumText()
		{
			// The number glyphs are scaled by 0.4, the value of CHANGE_TIME, and their vertical
			// offset is adjusted by -2.
			float fCustomScale = CHANGE_TIME;
			float fCustomShiftY = -2;
			ReplaceText ("num", mText, _flip, fCustomScale, fCustomShiftY);
		}
		
		// ! own members

		private Type mEffectType = Type.EMPTY;

		private FormattedText	mText = new FormattedText ();
		private int _value = 0;
		public int _endValue = 0;
		
		private bool mIsInActiveState = false;
		
		// ! Block Text
		protected bool _flip = false;
	}
}
