/*
 * Moves a widget along a straight line to a screen point. FlyTo takes the current screen position
 * as the start and stores the distance and direction cosines. It then tweens _progress from 0 to
 * the path length over a duration of 1 with an ease-out cubic curve. On each tween step the
 * accessor turns the progress into a point on the line and shifts Position by that point minus the
 * current ScreenPos. The accessor is registered once per process on first construction, and
 * animationComplete fires when the tween completes.
 */
using System;
using Animations;
using TweenEngine;
using UnityEngine;

namespace Gui
{
	public class FlyingWidget : Widget
	{
		private static bool _registered = false;

		public sealed class TweenAccessor: TweenAccessor<FlyingWidget>
		{
			public TweenAccessor()
			{
			}

			/// <summary>
			/// Tween type 0 is the only one, and it reads one value: the travelled distance.
			/// </summary>
			public override int GetValues(FlyingWidget target, int tweenTarget, float[] returnValues)
			{
				switch (tweenTarget)
				{
					case 0:
						returnValues[0] = target._progress;
						return 1;

					default:
						return 0;
				}
			}

			public override void SetValues(FlyingWidget target, int valueCode, float[] newValues)
			{
				switch (valueCode)
				{
					case 0:
						target._progress = newValues[0];

						target.UpdateView(true);
						int x = (int)Math.Round(target._progress * target._CosA);
						int y = (int)Math.Round(target._progress * target._SinA);
						Geom2d.Vector delta = new Geom2d.Vector(target._originPos.x + x, target._originPos.y + y);

						// Position is parent-relative, so adding the screen-space difference lands
						// ScreenPos on the computed point whatever the parent offset is.
						target.Position += delta - target.ScreenPos;
						break;
				}
			}
		}

		public static void Register()
		{
			if (!_registered)
			{
				_registered = true;
				Tween.RegisterAccessor(
					typeof(FlyingWidget), new TweenAccessor());
			}
		}

		protected override void _Construct()
		{
			base._Construct();
			Register();
		}

		private void _StartAnimation()
		{
			Tween t = TweenEngine.Tween.To(this, 0, 1f).
				Target(_pathLength).
				Ease(TweenEquations.easeOutCubic);
			((IBaseTween)t).SetCallbackTriggers_Late(eventTypes.COMPLETE);
			((IBaseTween)t).SetCallback_Late(_HandleCompleteEvent);
			t.Start(TweenManagerAccessor.Manager());
		}

		private void _HandleCompleteEvent(int eventType, IBaseTween tween)
		{
			if ((eventType == eventTypes.COMPLETE) && (animationComplete != null))
			{
				animationComplete (this);
			}
		}

		private void _StopAnimation()
		{
			TweenManagerAccessor.Manager().KillTarget(this);
		}

		public event Action<FlyingWidget> animationComplete;

		private Geom2d.Vector _targetPos = Geom2d.Vector.Empty;
		private Geom2d.Vector _originPos = Geom2d.Vector.Empty;
		private float _pathLength, _progress;
		private float _CosA, _SinA;

		public void FlyTo(Geom2d.Vector newPos)
		{
			UpdateView(true);

			_targetPos = newPos;
			_originPos = ScreenPos;
			_progress = 0;
			// Example: origin (0,0) and target (30,40) give length 50, cosine 0.6 and sine 0.8. A
			// progress of 25 maps to (15,20).
			_pathLength = Geom2d.Vector.Distance(_originPos, _targetPos);
			_CosA = (1.0f * (_targetPos.x - _originPos.x))/_pathLength;
			_SinA = (1.0f * (_targetPos.y - _originPos.y))/_pathLength;

			_StartAnimation();			
		}

		protected override void _OnDestroy()
		{
			// Drops subscribers so a tween still completing cannot call into destroyed owners.
			animationComplete = null;
			base._OnDestroy();
		}
	}
}
