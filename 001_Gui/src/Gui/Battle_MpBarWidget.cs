/*
 * Shows the hero's mana as a progress bar that tweens can drive through BattleMpBarAccessor, plays
 * an animation when the bar fills, and shows a hint on tap. setValue and setMax only store numbers
 * and invalidate state; OnUpdateState turns them into the bar ratio and starts the full-bar
 * animation.
 */
using TweenEngine;
using UnityEngine;

namespace Gui
{
	public class BattleMpBarAccessor : TweenAccessor<BattleMpBarWidget>
	{
		public override int GetValues(BattleMpBarWidget target, int tweenType, float[] returnValues)
		{
			// Exposes a single tweenable value, the current mana.
			returnValues[0] = target.getValue();
			return 1;
		}

		public override void SetValues(BattleMpBarWidget target, int tweenType, float[] newValues)
		{
			// Tweened floats are truncated, so 12.7 sets 12.
			target.setValue((int)newValues[0]);
			target.InvalidateView();
		}
	}

	[TypeName("battle_mp")]
	public sealed class BattleMpBarWidget : AnchorWidget
	{
		[BindWidget("mp_progress")]
		ProgressWidget _mpProgress;

		[BindWidget("hint_area")]
		TouchAreaWidget _hintArea;

        [BindWidget("full_anim")]
		AnimationWidget _fullAnim;

		[BindAttribute("flip")]
		private bool _flip = false;

		private int _value = 0;
		private int _max = 0;

		public BattleMpBarWidget()
		{
			// Registers the accessor so tweens aimed at this widget type read and write mana
			// through it.
			Tween.RegisterAccessor(typeof(BattleMpBarWidget), new BattleMpBarAccessor());
		}

		public bool Flip
		{
			set { if (_flip != value) { _flip = value; _Flip(); } }
			get { return _flip; }
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("BattleMpBarWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			_hintArea.tapped += (a) => { _showBarHint(a); };

			_Flip();

            var fullAnimBbox = _fullAnim.AnimObject.GetChildBBox(string.Empty);
			_fullAnim.ViewRect = fullAnimBbox;
		}

		void _fullAnimFinish()
		{
			_fullAnim.Stop();
			_fullAnim.Visible = false;
		}

		protected override void _OnDestroy()
		{
			// Tweens on the bar and on this widget are stopped before base destruction, so they no
			// longer update this widget once it is destroyed.
			Animations.TweenManagerAccessor.Manager().KillTarget(_mpProgress, 0);
			Animations.TweenManagerAccessor.Manager().KillTarget(this, 0);
			base._OnDestroy();
		}

		void _showBarHint(TouchAreaWidget a)
		{
			var form = Logic.HintHelper.createHintForm(a);
			form.addText(Common.TextManager.Singleton.ParseAndFormat("HINT_BATTLE_MP_TITLE"), Graphics.HorzAlign.Left, UnityEngine.Color.black, 12, true);
			form.addSpace(10);
			// The full-bar line also appears when _max is 0, since any value of 0 or more passes.
			if (_value >= _max)
			{
				form.addText(Common.TextManager.Singleton.ParseAndFormat("HINT_BATTLE_MP_FULL_TEXT"), Graphics.HorzAlign.Right, UnityEngine.Color.black, 12, false);
				Logic.HintHelper.addLineSpacer(form);
			}
			form.addText(Common.TextManager.Singleton.ParseAndFormat("HINT_BATTLE_MP_TEXT"), Graphics.HorzAlign.Right, UnityEngine.Color.gray, 12, false);
		}

		public int getMax()
		{
			return _max;
		}

		public void setMax(int max)
		{
			_max = max;
			InvalidateState();
		}

		public int getValue()
		{
			return _value;
		}

		public void setValue(int value)
		{
			_value = value;
			InvalidateState();
		}

        private void _Flip()
        {
			// Flipping fills the bar from the other side and mirrors it horizontally.
			_mpProgress.Direction = _flip ? ProgressWidget.FillDirection.left : ProgressWidget.FillDirection.right;
			_mpProgress.HorzFlip = _flip;
        }

		public override void OnUpdateState()
		{
			base.OnUpdateState();
			// Ratio of value to max, or 0 when max is 0; for example, 45 of 60 gives 0.75.
			_mpProgress.Value = _max != 0
				? (float)_value / (float)_max
				: 0f;

			// Starts only on an exact ratio of 1f and only while hidden, so it plays once per fill
			// until _fullAnimFinish hides it.
			var isFull = _mpProgress.Value == 1f;
			if (isFull && _fullAnim.Visible == false)
			{
				_fullAnim.Visible = true;
				_fullAnim.ResetAnimation(_fullAnimFinish);
			}
		}
	}
}
