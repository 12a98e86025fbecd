/*
 * Shows an HP bar made of a HpProgressWidget fill, "current/max" text and a tap hint. setValue
 * either tweens the fill to the new fraction over 0.5 seconds or jumps to it. fill tweens the
 * widget's own Value from 0 to max over one second through BattleHpBarAccessor. On each step the
 * Value setter clamps the value and updates both the fill and the text. Flip makes the fill grow
 * leftwards.
 */
using Logic;
using TweenEngine;
using Common;
using Animations;
using UnityEngine;

namespace Gui
{
	public class BattleHpBarAccessor : TweenAccessor<BattleHpBarWidget>
	{
		public override int GetValues(BattleHpBarWidget target, int tweenType, float[] returnValues)
		{
			returnValues[0] = target.Value;
			return 1;
		}

		public override void SetValues(BattleHpBarWidget target, int tweenType, float[] newValues)
		{
			// Tweened floats are truncated, so the Value setter receives whole HP.
			target.Value = (int)newValues[0];
		}
	}

	[TypeName("battle_hp")]
	public class BattleHpBarWidget : Widget
	{
		// --- Fields ---
		[BindWidget("hp_progress")]
		HpProgressWidget _hpProgress;
		[BindWidget("hp_text")]
		TextWidget _hpText;
		[BindWidget("hint_area")]
		TouchAreaWidget _hintArea;

		[BindAttribute("flip")]
		protected bool _flip = false;

		int _value = 0;
		int _max = 100;
		// --------------

		public BattleHpBarWidget()
		{
			Tween.RegisterAccessor(typeof(BattleHpBarWidget), new BattleHpBarAccessor());
		}

		public bool Flip
		{
			get
			{
				return _flip;
			}
			set
			{
				if (_flip != value)
				{
					_flip = value;
					
					this._Flip();
				}
			}
		}

		public int Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
				
				// Clamped to 0..max: with max 100, 130 becomes 100, giving fill 1.0 and text
				// "100/100".
				if (this._value < 0)
				{
					this._value = 0;
				}
				if (this._value > this._max)
				{
					this._value = this._max;
				}
				
				this._hpProgress.Value = (float)this._value / (float)this._max;
				this._hpText.Text = this._value.ToString() + "/" + this._max.ToString();
			}
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("BattleHpBarWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			this._hintArea.tapped += (a) =>
			{
				this._showBarHint(a);
			};

			this._Flip();
		}

		private void _showBarHint(TouchAreaWidget a)
		{
			CommonHintForm form = HintHelper.createHintForm(a, null);

			form.addText(TextManager.Singleton.ParseAndFormat("HINT_BATTLE_HP_TITLE"), Graphics.HorzAlign.Left, Color.black, 12, true);
			form.addSpace(10);
			form.addText(TextManager.Singleton.ParseAndFormat("HINT_BATTLE_HP_TEXT"), Graphics.HorzAlign.Right, Color.gray, 12, false);
		}

		protected override void _OnDestroy()
		{
			// Stops tweens on the widget and its fill so none keeps updating them after destroy.
			TweenManagerAccessor.Manager().KillTarget(this._hpProgress, 0);
			TweenManagerAccessor.Manager().KillTarget(this, 0);

			base._OnDestroy();
		}

		/// <summary>
		/// The text and fill are not refreshed here; the new max shows at the next setValue or
		/// Value change.
		/// </summary>
		public void setMax(int max)
		{
			this._max = max;
		}

		public void setValue(int value, bool tween)
		{
			// Unlike the Value setter, this does not clamp; value 50 with max 200 sets the fill
			// target to 0.25.
			_value = value;
			
			// Running tweens are killed first so an earlier tween cannot overwrite the new value.
			TweenManagerAccessor.Manager().KillTarget(this._hpProgress, 0);
			TweenManagerAccessor.Manager().KillTarget(this, 0);

			_hpProgress.Target = (float)this._value / (float)this._max;

			if(tween == true)
			{
				Tween.To(this._hpProgress, 0, 0.5f)
					.Target(_hpProgress.Target)
					.Start(TweenManagerAccessor.Manager())
					;
			}
			else
			{
				this._hpProgress.Value = this._hpProgress.Target;
			}
			
			_hpText.Text = _value.ToString() + "/" + this._max.ToString();
		}

		private void _Flip()
		{
			this._hpProgress.Direction = this._flip == true ? HpProgressWidget.FillDirection.left : HpProgressWidget.FillDirection.right;
		}

		public void fill(int cur)
		{
			TweenManagerAccessor.Manager().KillTarget(this._hpProgress, 0);
			TweenManagerAccessor.Manager().KillTarget(this, 0);

			this._hpProgress.Target = 1.0f;
			
			// Zeroing the value first makes the tween read 0 through the accessor, so the count
			// runs from 0 up to max.
			this._value = default(int);
			
			Tween.To(this, 0, 1.0f)
				.Target(this._max)
				.Start(TweenManagerAccessor.Manager())
				;
		}
	}
}
