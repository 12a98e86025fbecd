/*
 * An animated stem-cell jar. Assigning BottleProto sets the animation label from the proto, jumps
 * the glow to its end, and replaces the "text" symbol with a rendered stem-cell count. Tapping
 * opens a hint form at the touch point for that proto. Fly moves the jar along a tween of random
 * duration with a circular wobble, and Collapse plays the collapse label and then calls back.
 * mText holds the generated count animation; it is detached and cleared before each rebuild and on
 * destroy.
 */
using System;
using System.Collections.Generic;
using Geom2d;
using Rect = Geom2d.Rect;
using Graphics;
using Animations;
using Common;
using UnityEngine;

namespace Gui
{
	[TypeName("genetics_normal_bottle")]
	public class NormalFlaskWidget : AnimationWidget
	{
		[BindWidget("tip_touch_area")]
		private TouchAreaWidget _touchArea;
		
		private CAnimation mText;

		private Logic.StemCellJarProto _proto;
		public Logic.StemCellJarProto BottleProto 
		{
			get { return _proto; }
			set
			{
				// Reassigning the same proto does nothing, so the animation is not restarted. A
				// new value must be non-null, because its animation state is read below.
				if (_proto != value)
				{
					_proto = value;
					ISymbol rootSymb = mAnimation.FindChild(SearchPath.Root);
					if (rootSymb != null)
					{
						rootSymb.CurLabel =  _proto.GetAnimationState();
						rootSymb.Play(0, true);
					
						ISymbol glowSymb = this.AnimObject.FindChild(new SearchPath("glow", 1));
						if (glowSymb != null)
						{
							// Putting the glow on its last frame shows its end state instead of
							// playing it from the start.
							glowSymb.CurrentFrame = glowSymb.TotalFrames;
						}
						
						ISymbol textPlace = mAnimation.FindChild(new SearchPath("text", 1));
						if (textPlace != null)
						{
							// The previous count animation is detached and cleared first, so only
							// one generated text stays attached.
							if (mText != null)
							{
								mText.Detach();
								mText.Clear();
								mText = null;
							}

							var textGrid = new List<ImageRect>();
							var formatedText = new FormattedText(_proto.stemCellsCount.ToString());
							formatedText.DefaultFont = ResourceManager.Singleton.GetFont("tahoma_bold_16_smooth");
							formatedText.DefaultColor = Color.black;
							formatedText.WordWrap = false;

							Size textSize = formatedText.GetTextSize();
							// Offsetting by half the text size centres it on the origin, and the
							// very large rect keeps the single unwrapped line from being cut. For
							// example, a 30x16 text starts at (-15, -8).
							formatedText.PushToSequence(textGrid, new Rect(-textSize.width / 2f, -textSize.height / 2f, 100000f, 100000f));
							// The glyph images become an animation placed at (70, 18) at
							// three-quarter scale, which is swapped in for the "text" child. The
							// FormattedText is then cleared, since only the converted images are
							// kept.
							mText = CAnimation.ImageList2Animation(textGrid, Matrix2D.TranslateScale(70f, 18f, 0.75f, 0.75f));
							mAnimation.ReplaceAnimation(new SearchPath("text", 1), mText);
							formatedText.Clear();
						}
					}
				}
			}
		}

		public NormalFlaskWidget() : base()
		{
		}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("Genetics/NormalFlaskWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_touchArea.tapped += _OnTouchAreaTapped;

			this.ViewRect = this.AnimObject.GetChildBBox(string.Empty); // Обновляем размер анимации
			this.ResetAnimation(null);
			this.AnimObject.FindChild(SearchPath.Root).Play(0, true);
			
			// As in the BottleProto setter, the glow starts on its final frame.
			ISymbol glowSymb = this.AnimObject.FindChild(new SearchPath("glow", 1));
			if (glowSymb != null)
			{
				glowSymb.CurrentFrame = glowSymb.TotalFrames;
			}
		}

		protected override void _OnDestroy()
		{
			if (mText != null)
			{
				mText.Detach();
				mText.Clear();
				mText = null;
			}

			base._OnDestroy();
		}
		
		private void _OnTouchAreaTapped(TouchAreaWidget w)
		{
			var jarHintForm = Widget.Spawn<StemCellsJarHintForm>();
			jarHintForm.SetHintedPos(w.LastTouchPos);
			jarHintForm.Init(_proto);
		}

		public void Fly(Vector delta, Action onFinish)
		{
			// Each flight gets a random duration between 0.4 and 0.65 and a random phase, so jars
			// flying together do not wobble in step.
			float duration = UnityEngine.Random.Range(0.4f, 0.65f);
			float period = UnityEngine.Random.Range(0f, 1f);

			Vector start = Vector.Empty;
			Vector target = start + delta * this.AnimObject.Zoom;
			float distance = (start - target).Magnitude();
			// The rotation count grows with distance. A 160-unit flight gives rotNumber 4, so the
			// wobble angle advances by 4π, two turns, as the current time goes from 0 to 1.
			float rotNumber = distance / 160f * 4f;
			
			CAnimation animation = this.AnimObject.QueryInterface<CAnimation>();
			// The tween drives the POSITION1 XY value of this modifier toward target, while the
			// update callback writes the circular offset into Transform2.
			Transform3ChangeModifier bubbleTransform = new Transform3ChangeModifier(Matrix2D.TranslateScale(start.x, start.y, 1f, 1f), Matrix2D.identity, Matrix2D.identity);
			animation.Root.CurTransformModifier = bubbleTransform;
			TweenEngine.TweenManager manager = TweenManagerAccessor.Manager();
			TweenEngine.TweenCallback.OnEvent action = delegate(int t, TweenEngine.IBaseTween source)
			{
				if (t == (int)TweenEngine.TweenCallback.EventType.COMPLETE && onFinish != null)
				{
					onFinish();
				}

				if (t == (int)TweenEngine.TweenCallback.EventType.UPDATE)
				{
					float time = source.GetCurrentTime();
					// The wobble radius peaks halfway through and shrinks to zero at the ends. At
					// time 0.5 it is 20 × zoom × 0.5 = 10 × zoom, and at 0 or 1 it is 0.
					float exView = 20f * this.AnimObject.Zoom * (0.5f - Mathf.Abs(time - 0.5f));
					time = (time + period) * rotNumber * (float)Math.PI;
					bubbleTransform.Transform2 = Matrix2D.Translate(exView * Mathf.Cos(time), exView * Mathf.Sin(time));
				}
			};
			
			Match3.TweenTransformAccessor.Registrate();
			TweenEngine.Tween.To(bubbleTransform, (int)Match3.TweenTransformAccessor.TweenType.POSITION1 | (int)Match3.TweenTransformAccessor.CoordinateToChange.XY, duration)
				.Target(target.x, target.y)
				.Start(manager)
				.SetCallback(action);
		}

		public void Collapse(Action onFinish)
		{
			ISymbol rootSymb = this.AnimObject.FindChild(SearchPath.Root);
			if (rootSymb != null)
			{
				rootSymb.CurLabel = "colapse";
				rootSymb.Play(1, false);
				// A command at the root's last frame restarts the root with Play(0, true) and then
				// runs onFinish, so the callback fires when the collapse label ends. If there is
				// no root symbol, onFinish is never called.
				this.AnimObject.AttachCommand(SearchPath.Root, rootSymb.TotalFrames, new CommandRTDelegate(delegate(ISymbol s)
				{
					s.Play(0, true);
					if (onFinish != null)
						onFinish();
					return true;
				}));
			}

			ISymbol lightBallSymb = this.AnimObject.FindChild(new SearchPath("light_ball", 1));
			if (lightBallSymb != null)
			{
				// The light ball takes the same state label as the jar's proto, so _proto must be
				// set before Collapse.
				lightBallSymb.CurLabel = _proto.GetAnimationState();
				lightBallSymb.Play(0, true);
			}
		}
	}
}
