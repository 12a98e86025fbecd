/*
 * A button with a progress animation that accepts touches only when the progress is full. On
 * construction it spawns the AnimationProgressbar, sizes and plays it, and attaches it as a child.
 * SetState moves the animation to the normal, pressed or disabled label. When the state switches
 * to Normal and the progress then fills, becameAvailable fires once. Tapping the button while it
 * is disabled shows a tooltip.
 */
using Geom2d;
using Logic;

namespace Gui
{
	[TypeName("special_btn")]
	public class MusboxSpecialButtonWidget : ButtonWidget
	{
		[BindWidget("tooltip_area")]
		private TouchAreaWidget _touchArea;
		
		private AnimationProgressbar progress;
		
		/// <summary>
		/// Set when the state changes to Normal and consumed by the next filled event, so
		/// becameAvailable fires once for each switch to Normal.
		/// </summary>
		private bool _becameEnabled = false;
		
		public event System.Action<MusboxSpecialButtonWidget> becameAvailable;
		
		[BindAttribute("tooltip")]
	    private string _tooltipId = string.Empty;

		[BindAttribute("animation")]
	    private string _animation = string.Empty;

		public AnimationProgressbar AnimationProgressBar
		{
			get { return progress; }
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("MusBox/MusboxSpecialButtonWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_touchArea.tapped += _OnTapped;

			progress = Spawn<AnimationProgressbar>(widget =>
				{
					widget.Animation = _animation;
					widget.NodeForProgress = "main.progress_special";
				});
			progress.filled += _OnFilled;
			progress.Size = Size;
			Rect animRect = progress.AnimObject.GetChildBBoxNoMasks("main");
			// The view rect is the bounds of "main" enlarged by 10% of its width and height.
			animRect.Inflate(animRect.Width * 0.1f, animRect.Height * 0.1f);
			progress.ViewRect = animRect;
			
			progress.ResetAnimation();
			progress.AnimObject.FindChild(new Animations.SearchPath("main")).Play(0, true);
			progress.AttachTo(this);
			
			Animations.ISymbol glow_symbol = progress.AnimObject.FindChild(new Animations.SearchPath("glow_special"));
			if (glow_symbol != null)
				glow_symbol.Play(0, true);
		}

		private void _OnTapped(TouchAreaWidget w)
		{
			// The tooltip shows only when a tooltip id is set and the button is disabled.
			if (!string.IsNullOrEmpty(_tooltipId) && GetState() == State.Disabled)
				HintHelper.ShowSimpleHintId(w.LastTouchPos, _tooltipId);
		}
		
		private void _OnFilled(AnimationProgressbar w)
		{
		    if (_becameEnabled)
            {
                _becameEnabled = false;
            	_raiseAvailable();
            }
		}
		
		private void _raiseAvailable()
		{
			if (becameAvailable != null)
				becameAvailable(this);
		}

		public override void HandleTouch(Touch touch)
		{
			// While the progress is more than 0.001 away from 1, touches are dropped and the
			// previous touch is reset, so a press cannot carry over into a full state.
			if (UnityEngine.Mathf.Abs(progress.GetProgress() - 1) > 0.001)
			{
				_prevTouch = Touch.None;
				return;
			}
			
			base.HandleTouch(touch);
		}
		
		public override void SetState(State newState, bool lockState)
		{
			_lockState = lockState;
	        // Repeating the current state only updates the lock flag and leaves the animation
	        // running.
	        if (_buttonState != newState)
	        {
				_becameEnabled = newState == State.Normal;
				_buttonState = newState;
				switch (newState)
				{
					case State.Normal:   
						progress.GoToAndPlay(new Animations.SearchPath("main"), "normal", false);
						break;
					case State.Pressed:   
						progress.GoToAndPlay(new Animations.SearchPath("main"), "pressed", false);
						break;
					case State.Disabled:   
						progress.GoToAndPlay(new Animations.SearchPath("main"), "disabled", false);
						break;
				}
			}
		}
		
		protected override void _OnDestroy()
		{
			// Removes all subscribers before base destruction.
			becameAvailable = null;
			base._OnDestroy();
		}
	}
}
