/*
 * Drives an animated flask through the States cycle. Go plays the intro up to the "fill" label,
 * Progress scrubs the frames between "fill" and "loop", and FillFinish keeps the flask looping.
 * Pour then lets it run through the pour segment to the end. Frame commands attached in
 * _OnConstructed carry each transition, so the animation itself advances the stage, and each real
 * stage change raises stateChanged. BootleProto recolours the bottle, the liquid and the stream
 * and rebuilds the cell-count label. onReady is shared: OnFill fires it after the intro, and OnEnd
 * fires it after the pour.
 */
using System;
using Animations;
using Graphics;
using Logic;
using UnityEngine;
using Color = UnityEngine.Color;
using Color32 = UnityEngine.Color32;

namespace Gui
{
	[TypeName("genetics_device")]
	public class GeneticsDeviceWidget : AnimationWidget
	{
		// ReSharper disable once InconsistentNaming
	    public enum States
		{
			READY_TO_GO=-1,//виджет только что открылся и готов к анимации заполения
            GO_STARTED=0,  //запущена анимация показа колбы перед заполнением
            IN_PROGRESS,   //колба заполняется, положение задается прогрессом
            FILLED_FULL,   //колба заполнена
            POURING        //анимация перелива колбы в лаборатории
	    }
		#region Fields
		/// <summary>
		/// Progress changes smaller than this are ignored and do not move the frame.
		/// </summary>
		private const float c_p_epsilon = 1e-05f;

		[BindWidget("flask_tip_touch")]
		private TouchAreaWidget _touchArea;

		private States _stage = States.READY_TO_GO;
		/// <summary>
		/// Label frames read in _OnConstructed; Progress maps onto the range from mFillPos to
		/// mLoopPos - 1.
		/// </summary>
		private int mFillPos = -1;
		private int mLoopPos = -1;
		private int mPourPos = -1;
		private CAnimation mText;
		private float mProgress = 0.0f;
		private Action onReady = null;
		private StemCellJarProto mBottleProto;
		#endregion

		public event Action<GeneticsDeviceWidget> stateChanged;
		public States Stage{get { return _stage; }}
		#region AnimationWidget methods
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Genetics/GeneticsDeviceWidget");
		}

		protected override void _OnConstructed()
		{
			Animation = "genetics_device";
			base._OnConstructed();

			_touchArea.tapped += _OnTouchAreaTapped;

			ResetAnimation();
			if (mAnimation != null)
			{
				Geom2d.Rect r = mAnimation.GetChildBBoxNoMasks(string.Empty);
				ViewRect = r; // обновляем рамку виджета

				// останавливаем анимацию бутылки после каждой метки цвета
				CommandRTDelegate.SymbolAction f = (s) =>
					{
						s.Play(0, false);
						return false;
					};

				ISymbol liq = mAnimation.FindChild(new SearchPath("bottle"));
				liq.Play(Animations.PlayMode.Pause, true);
				liq.Play(Animations.PlayMode.Play, false);
				// Each command is placed one frame after its colour label, so a bottle started
				// from b1..b4 in UpdateColors halts right after showing that label.
				mAnimation.AttachCommand(new SearchPath("bottle"), liq.Labels.Find("b1") + 1, new CommandRTDelegate(f));
				mAnimation.AttachCommand(new SearchPath("bottle"), liq.Labels.Find("b2") + 1, new CommandRTDelegate(f));
				mAnimation.AttachCommand(new SearchPath("bottle"), liq.Labels.Find("b3") + 1, new CommandRTDelegate(f));
				mAnimation.AttachCommand(new SearchPath("bottle"), liq.Labels.Find("b4") + 1, new CommandRTDelegate(f));

				mAnimation.FindChild(new SearchPath("water_surface")).Play(Animations.PlayMode.Pause, true);
				mAnimation.FindChild(new SearchPath("water_depth")).Play(Animations.PlayMode.Pause, true);


				// Обработчик анимации:
				// метка "fill" - начало заполнения колбы
				// метка "loop" - колба заполнена
				// метка "pour" - перелив колбы
				ISymbol sym = mAnimation.FindChild(SearchPath.Root);
				if (sym != null)
				{
					sym.Play(Animations.PlayMode.Pause, false);
					sym.Labels.TryToFind("fill", out mFillPos);
					sym.Labels.TryToFind("loop", out mLoopPos);
					sym.Labels.TryToFind("pour", out mPourPos);
					// OnFill at "fill" ends the intro. OnLoop, one frame before "pour", rewinds to
					// "loop" while the stage is FILLED_FULL. OnEnd on the last frame finishes the
					// pour. Once Pour sets POURING, OnLoop stops rewinding and playback runs on
					// into the pour segment.
					mAnimation.AttachCommand(SearchPath.Root, mFillPos, new CommandRTDelegate(OnFill));
					mAnimation.AttachCommand(SearchPath.Root, mPourPos-1, new CommandRTDelegate(OnLoop));
					mAnimation.AttachCommand(SearchPath.Root, sym.TotalFrames, new CommandRTDelegate(OnEnd));

					mAnimation.AttachCommand(SearchPath.Root, mPourPos, new CommandRTDelegate((root) =>
					{
						ISymbol as_stream = root.GetChild("stream");
						if (as_stream != null)
						{
							// The stream takes the jar's colour label when the pour segment
							// starts.
							as_stream.CurLabel = BootleProto.GetAnimationState(); 
                            as_stream.Play(Animations.PlayMode.Pause, true);
						}
						ISymbol as_glow = root.GetChild("bottle").GetChild("glow");
						if (as_glow != null)
						{
							as_glow.CurLabel = "fill";
							as_glow.Play(Animations.PlayMode.Play, true); 
							// When the glow reaches its last frame, it is paused there.
							mAnimation.AttachCommand(new SearchPath("bottle.glow"), as_glow.TotalFrames, new CommandRTDelegate((s) =>
							{
								s.Play(Animations.PlayMode.Pause, true);
								return true;
							}));
						}
						return false;
					}));
				}
			}
            AnimObject.Update();
			
			// _stage already starts at READY_TO_GO, so this call raises no stateChanged during
			// construction.
			_changeStage(States.READY_TO_GO);
	    }

		void _changeStage(States state)
		{
			if (_stage != state)
			{
				_stage = state;
				_raiseStateChangedEvent();
			}
		}

		void _raiseStateChangedEvent()
		{
			if (stateChanged != null)
			{
				stateChanged(this);
			}
		}

		private void _OnTouchAreaTapped(TouchAreaWidget w)
		{
			var form = Widget.Spawn<StemCellsJarHintForm>();
			form.SetHintedPos(w.LastTouchPos);
			form.Init(BootleProto);
		}


		/// <summary>
		/// Вызывается при уничтожении формы.
		/// </summary>
		protected override void _OnDestroy()
		{
			if (mText != null)
			{
				mText.Clear();
			}
			onReady = null;
			base._OnDestroy();
		}

		/// <summary>
		/// Skips the intro: it jumps to the "fill" label and enters IN_PROGRESS directly, and drops
		/// any pending onReady so the intro callback does not fire.
		/// </summary>
		public void FastGo(StemCellJarProto bottleProto, float progress)
		{
			//Ставит бутылку в нужный прогресс заполнения с учетом вида заполняемой жидкости
			//Входные параметры: 
			//      bottleProto -  определяет вид заполняемой жидкости
			//      progress - прогресс заполнения, 0<=progress<=1.0f
			ISymbol sym = mAnimation.FindChild(SearchPath.Root);
			ISymbol as_liq = mAnimation.FindChild(new SearchPath("bottle"));
			if (sym != null && as_liq != null)
			{
				onReady = null;
				sym.CurLabel = "fill";
				sym.Play(0, false);
				// Resetting to 0 first means any progress above the epsilon repositions the frame
				// in the setter; a progress of 0 leaves the frame where CurLabel put it.
				mProgress = 0.0f;

				BootleProto = bottleProto;

				_changeStage(States.IN_PROGRESS);
				
				Progress = progress;
			}
		}

		public StemCellJarProto BootleProto
		{
			get { return mBottleProto; }
			// Every assignment, even of the same jar, recolours the parts and rebuilds the count
			// label.
			private set
			{
				mBottleProto = value;
				UpdateColors(true);
			}
		}					 

		void UpdateColors(bool makeEmpty)
		{
			if (mAnimation != null)
			{
				// Without a jar, the colour label falls back to "b1".
				string colors = mBottleProto != null ? mBottleProto.GetAnimationState() : "b1";

				// устанавливаем цвет жидкости в бутылке
				ISymbol liq = mAnimation.FindChild(new SearchPath("bottle"));
				if (liq != null)
				{
					// удаляет и пересоздает надпись с количеством клеток
					if (mText != null)
					{
						mText.Detach();
						mText.Clear();
						mText = null;
					}
					
					liq.CurLabel = colors;
					liq.Play(Animations.PlayMode.Play, false);
					// Rewinding the glow to frame 1 and pausing it means a glow left at its last
					// frame by an earlier pour starts over.
					if(makeEmpty)
					{
						ISymbol glow = liq.GetChild("glow");
						glow.CurrentFrame = 1;
						glow.Play(Animations.PlayMode.Pause, false);
					}

					// The count label is built when the bottle passes its colour label, reading
					// stemCellsCount from mBottleProto at that moment. The text is centred on its
					// own origin, then placed and scaled by the matrix.
					mAnimation.AttachCommand(new SearchPath("bottle"), liq.Labels.Find(colors) + 1, new CommandRTDelegate((btl) =>
					{
						ISymbol as_text = mAnimation.FindChild(new SearchPath("bottle.text"));
						if (as_text != null)
						{
							var imgs = new System.Collections.Generic.List<ImageRect>();

							FormattedText txt = new FormattedText(mBottleProto.stemCellsCount.ToString());
							txt.DefaultFont = ResourceManager.Singleton.GetFont("tahoma_bold_16_smooth");
							txt.DefaultColor = Color.black;
							txt.WordWrap = false;
							Geom2d.Size ts = txt.GetTextSize();
							txt.PushToSequence(imgs, new Geom2d.Rect(-ts.width / 2, -ts.height / 2, 100000, 100000));
							mText = CAnimation.ImageList2Animation(imgs, Matrix2D.TranslateScale(70, 18, 0.75f, 0.75f));
							mAnimation.ReplaceAnimation(new SearchPath("bottle.text"), mText);
							txt.Clear();
						}
						return true;
					}));
				}

				// Установка цвета поверхности воды
				ISymbol liq_srf = mAnimation.FindChild(new SearchPath("water_surface"));
				if (liq_srf != null)
				{
					liq_srf.CurLabel = colors;
				}

				// Установка цвета глубины воды
				ISymbol liq_dph = mAnimation.FindChild(new SearchPath("water_depth"));
				if (liq_dph != null)
				{
					liq_dph.CurLabel = colors;
				}

				// Установка цвета анимации заполнения - струя из бутылки
				ISymbol liq_stream = mAnimation.FindChild(new SearchPath("stream"));
				if (liq_stream != null)
				{
					liq_stream.CurLabel = BootleProto.GetAnimationState();
				}
			}
		}

		public void Go(StemCellJarProto bottleProto, Action onReady)
		{
			ISymbol sym = mAnimation.FindChild(SearchPath.Root);
			ISymbol liq = mAnimation.FindChild(new SearchPath("bottle"));
			if (sym != null && liq != null)
			{
				this.onReady = onReady;
				// Starts the intro from frame 1; onReady waits until OnFill reaches the "fill"
				// label.
				sym.CurrentFrame = 1;
				sym.Play(Animations.PlayMode.Play, false);

				BootleProto = bottleProto;

				_changeStage(States.GO_STARTED);
			}
		}

		public float Progress
		{
			get { return mProgress; }
			set
			{
				float val = Mathf.Clamp01(value);
				if (Math.Abs(val - mProgress) > c_p_epsilon)
				{
					mProgress = val;
					// Example with fill 10 and loop 30: the span is 19 frames, so 0 gives frame
					// 10, 0.5 gives 10 + (int)(9.5 + 0.5) = 20, and 1 gives 29, one frame before
					// "loop". The + 0.5 rounds to the nearest frame.
					int frame = mFillPos + (int)((mLoopPos - mFillPos - 1) * mProgress + 0.5f);
					mAnimation.FindChild(SearchPath.Root).CurrentFrame = frame;
				}
			}
		}

		public void FillFinish()
		{
			ISymbol sym = mAnimation.FindChild(SearchPath.Root);
			// Playing from "loop" reaches the OnLoop command, which keeps rewinding here while the
			// stage stays FILLED_FULL.
			sym.CurLabel = "loop";
			sym.Play(Animations.PlayMode.Play, false);

			_changeStage(States.FILLED_FULL);
		}

		public void Pour(Action onFinish)
		{
			// Only the stage and the callback change here; the running loop then passes the OnLoop
			// frame without rewinding and carries on into "pour".
			_changeStage(States.POURING);
			onReady = onFinish;
		}

		bool OnFill(ISymbol root)
		{
			if (_stage==States.GO_STARTED) //заполнение начинается только после запуска анимации показа
			{
				root.Play(Animations.PlayMode.Pause, false);
				mProgress = 0.0f;

				// The intro callback fires once and is cleared before the stage moves to
				// IN_PROGRESS, so stateChanged listeners run after it.
				if (onReady != null)
				{
					onReady();
					onReady = null;
				}
				_changeStage(States.IN_PROGRESS);
			}
			return false;
		}
        
        bool OnLoop(ISymbol root) //колба заполнена - возвращаемся на метку "loop"
		{
			if (_stage == States.FILLED_FULL)
			{
				root.CurLabel = "loop";
			}
			return false;
		}

        bool OnEnd(ISymbol root) //анимация заполнения завершилась - переходим в режим ожидания следующего цикла заполнения
		{
			if (onReady != null)
			{
				onReady();
			}
			_changeStage(States.READY_TO_GO);
			// Rewinding to frame 1 and pausing leaves the flask ready for the next Go, which
			// restarts from that same frame.
			root.CurrentFrame = 1;
			root.Play(Animations.PlayMode.Pause, false);
			return false;
		}
		#endregion AnimationWidget methods
	}
}
