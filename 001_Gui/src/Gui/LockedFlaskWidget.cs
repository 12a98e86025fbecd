/*
 * A button drawn by an animation instead of images. On construction it spawns an AnimationWidget
 * with the animation named by the bound "animation" attribute. It then sizes that widget to the
 * button, fits its view to the animation bounds, starts the root playing and attaches it. SetState
 * switches the root label to "normal" or "pressed" and replays it; any other state is only stored.
 */
using Graphics;
using Common;
using UnityEngine;

namespace Gui
{
	[TypeName("genetics_locked_bottle")]
	public class LockedFlaskWidget : ButtonWidget
	{
		private AnimationWidget _animationWidget;
		
		[BindAttribute("animation")]
		private string _animation = string.Empty;
		
		public LockedFlaskWidget() {}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("Genetics/LockedFlaskWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_animationWidget = Widget.Spawn<AnimationWidget>(delegate(AnimationWidget widget) 
			{
				widget.Animation = _animation;
			});
			
			_animationWidget.Size = this.Size;
			_animationWidget.ViewRect = _animationWidget.AnimObject.GetChildBBox(string.Empty);
			_animationWidget.ResetAnimation(null);		
			_animationWidget.AnimObject.FindChild(Animations.SearchPath.Root).Play(0);
			
			_animationWidget.AttachTo(this);
		}

		public override void SetState(State newState)
		{
			// Repeating the current state returns early, so the animation is not restarted.
			if(_buttonState == newState)
				return;
			
			if (_animationWidget.AnimObject != null)
			{
				Animations.ISymbol rootSymb = _animationWidget.AnimObject.FindChild(Animations.SearchPath.Root);
				switch (newState)
				{
				case State.Normal:
					rootSymb.CurLabel = "normal";
					rootSymb.Play(0);
					break;

				case State.Pressed:
					rootSymb.CurLabel = "pressed";
					rootSymb.Play(0);
					break;
				}
			}

			_buttonState = newState;
		}
	}
}
