/*
 * Runs the yacht on the map: an animated ship that reacts to touch, plus an invite bubble that
 * fades in and out over it. Server time ticks count up while the HUD form is open, and after
 * TIME_LIMIT ticks the bubble is asked to show. Quest-list changes can also ask for it, and
 * tapping the ship or the bubble opens the invite form, whose closing fades the bubble out. Fades
 * run through ContinuousInvoke, and alphaFunc holds the running fade so a new fade can cancel the
 * old one. Each frame the bubble canvas is moved to follow the ship's rotating part.
 */
using System;
using UnityEngine;
using Animations;
using Logic;
using Gui.Hud;

namespace Gui.Map
{
	[Gui.TypeName("SteadyYacht")]
	public sealed class SteadyYachtWidget : TouchAreaWidget
	{
		/// <summary>
		/// The number of server time ticks, counted only while the HUD is open, before the bubble
		/// is asked to show.
		/// </summary>
		private const int TIME_LIMIT = 60;
		
		[BindWidget("canvas_parent")]
		private CanvasWidget _parentCanvas;

		[BindWidget("bubble_text")]
		private ButtonWidget _bubbleWidget;
		
		private AnimationWidget ship;
		
		/// <summary>
		/// The fade currently queued in ContinuousInvoke, or null. StopEase uses it to cancel that
		/// fade.
		/// </summary>
		private Func<bool> alphaFunc;
		
		private int _timeGone = 0;
		/// <summary>
		/// Becomes true after the first full countdown. Later quest changes pass it on as the
		/// wanted visibility.
		/// </summary>
		private bool _timerFired = false;
		
		public SteadyYachtWidget()
		{
		}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			this.ApplyProto("Map/SteadyYachtWidget");
		}

		/// <summary>
		/// Scans the quests for an initialised battle quest and an initialised text quest. If
		/// either kind is missing, it requests a fade toward the visibility set by _timerFired. An
		/// empty or null quest list does nothing.
		/// </summary>
		private bool _OnQuestsChanged(Logic.Event evt)
		{
			bool shouldHideBubble = true;
			bool shouldHideBaloon = true;

			if (GameData.questList.value != null && GameData.questList.value.Count > 0)
			{

				foreach (QuestBase q in GameData.questList.value)
				{
					if (q.isBattle() && q.isInited())
					{
						shouldHideBaloon = false;
					}

					if (q.isText() && q.isInited())
					{
						shouldHideBubble = false;
					}
				}

				if (shouldHideBubble || shouldHideBaloon)
				{
					_ShowBubble(this._timerFired, false);
				}

			}
			return false;
			
		}
		
		/// <summary>
		/// Shows or hides the bubble, either at once (force) or as a 3-second alpha fade on the
		/// parent canvas.
		/// </summary>
		private void _ShowBubble(bool show, bool force)
		{


			if (show)
			{
				// A show request is dropped unless the main tutorial is finished, invite data
				// exists, and some invite rewards are still unclaimed. Hide requests skip this
				// check.
				if (!TutorialForm.isMainTutorialFinished 
				    || Logic.GameData.invitesData == null || Logic.GameData.invitesData.userInvites == null || Logic.GameData.invitesData.userInvites.IsAllRewardsClaimed())
				{
					return;
				}
			}


			// Nothing is done when the bubble is already in the wanted state, so repeated requests
			// do not restart a fade.
			if (this._bubbleWidget.Visible == show)
			{
				return;
			}
			
			if (force)
			{
				this._bubbleWidget.Visible = show;
				this._parentCanvas.CanvasColor(new Color(1.0f, 1.0f, 1.0f, show ? 1 : 0));
				return;
			}
			else 
			{
				// Any running fade is cancelled first, so two fades never fight over the canvas
				// alpha.
				StopEase();

				// The bubble stays visible while the fade runs, so a fade-out can be seen. Its
				// final visibility is set in the completion callback.
				_bubbleWidget.Visible = true;
				float duration = 3.0f;
				
				Color originColor = this._parentCanvas.CanvasColor();
				float delta = (show ? 1.0f : 0) - originColor.a;
				float time = 0.0f;
				Color newColor = new Color(originColor.r, originColor.g, originColor.b, originColor.a);

				alphaFunc = delegate { 
					time += Time.smoothDeltaTime;
					// Linear interpolation from the starting alpha. Example: fading in from 0,
					// delta is 1, and at 1.5 s the alpha is 0.5.
					newColor.a = originColor.a + delta * Mathf.Clamp01(time / duration);
					this._parentCanvas.CanvasColor(newColor);
					return time < duration; };
				
				ContinuousInvoke.Enqueue(alphaFunc, delegate { 
					if (_bubbleWidget != null) _bubbleWidget.Visible = show; }
				);
				
			}
		}
		
		private void StopEase()
		{
			if (alphaFunc != null)
			{
				ContinuousInvoke.Dequeue(alphaFunc);
				alphaFunc = null;
			}
		}
		
		/// <summary>
		/// Counts ticks only while a HudForm exists; with no HUD open the count restarts from zero.
		/// Reaching TIME_LIMIT marks the timer as fired, asks for the bubble, and starts a new
		/// count.
		/// </summary>
		private void _OnTimer(DateTime time)
		{	
			Form f = Form.Query(delegate(Form q) { return q is HudForm; });
			
			if (f != null)
			{
				_timeGone++;
				if (_timeGone >= TIME_LIMIT)
				{
					_timerFired = true;
					this._ShowBubble(true, false);
					_timeGone = 0;
				}
			}
			else
			{
				_timeGone = 0;
			}
		}
		
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			// Hides the bubble at once, so the canvas starts fully transparent.
			this._ShowBubble(false, true);
			LogicSession.serverTimeEvent += this._OnTimer;
			GameData.questList.addEventListener(GameEvent.QuestsChanged, this._OnQuestsChanged);
			
			this._bubbleWidget.pressed += delegate(ButtonWidget w) {
				this._ShowInviteForm();
			};
			
			
			ship = Widget.Spawn<YachtAnimationWidget>();
			ship.Size = this.Size;
			ship.AttachTo(this);
			// These commands set the matched symbols back to frame 1, which keeps the root and
			// ship_up cycling.
			ship.AnimObject.AttachCommand(SearchPath.Root, -1, new CommandRTDelegate(delegate(ISymbol s) { s.CurrentFrame = 1; return false; }));
			
			ship.AnimObject.AttachCommand(new SearchPath("ship_up", 1), -1, new CommandRTDelegate(delegate(ISymbol s) { s.CurrentFrame = 1; return false; }));
			
			ISymbol shipRotate = ship.AnimObject.FindChild(new SearchPath("ship_up.ship_rotate", 1));
			
			// On the frame just before the active_pressed label, the rotating part returns to
			// frame 1 when Random.value is above 0.1, and otherwise switches to the fx label.
			ship.AnimObject.AttachCommand(new SearchPath("ship_up.ship_rotate", 1), shipRotate.Labels.Find("active_pressed")-1, 
			    new CommandRTDelegate(delegate(ISymbol s) 
			    { 
			        if (UnityEngine.Random.value > 0.1f) 
			            s.CurrentFrame = 1; 
			        else 
		                s.CurLabel = "fx";
			        
			        return false; 
			    }));
			
			ship.AnimObject.AttachCommand(new SearchPath("ship_up.ship_rotate", 1), -1, 
			                              new CommandRTDelegate(delegate(ISymbol s) { s.CurrentFrame = 1; return false; }));
			
			ship.ResetAnimation(null);
		}
		
		
		public override void OnFixedUpdate(float delta)
		{
			base.OnFixedUpdate (delta);
			

			ISymbol symbol = this.ship.AnimObject.FindChild(new SearchPath("ship_up.ship_rotate", 1));
			if (symbol != null)
			{
				this._parentCanvas.ClearTransform();
				// Maps the point (130,70) through the rotating symbol's full transform and shifts
				// it by (-324,-292), so the bubble canvas moves with the ship.
				this._parentCanvas.ApplyTransform(Matrix2D.Translate(-new Geom2d.Vector(324,292) + symbol.FullTransform.ApplyTo(new Geom2d.Vector(130, 70))));
			}

		}
		
		protected override void _OnDestroy()
		{
			LogicSession.serverTimeEvent -= _OnTimer;
			GameData.questList.removeEventListener(GameEvent.QuestsChanged, this._OnQuestsChanged);
			
			// The ship is destroyed here, so nothing may use it after _OnDestroy.
			ship.Destroy();
			ship = null;
			base._OnDestroy();
		}
		
		
		protected override void _HandleTouch()
		{
			base._HandleTouch();
			
			ISymbol shipRotate = ship.AnimObject.FindChild(new SearchPath("ship_up.ship_rotate", 1));
			// Pressing switches the rotating part to active_pressed, and releasing switches it
			// back to active.
			shipRotate.CurLabel = "active_pressed";
			shipRotate.Play(0, false);
		}
		
		protected override void _HandleRelease()
		{
			base._HandleRelease();
			
			ISymbol shipRotate = ship.AnimObject.FindChild(new SearchPath("ship_up.ship_rotate", 1));
			shipRotate.CurLabel = "active";
			shipRotate.Play(1, false);
		}
		
		private void _ShowInviteForm()
		{
			// When the invite form closes, the bubble fades out.
			InviteFriendsForm.Spawn().destroyed += delegate(Form form) {
					_ShowBubble(false, false);
			};
		}
		
		protected override void _HandleTap()
		{
			base._HandleTap();
 
			this._ShowInviteForm();

		}

	}
}
