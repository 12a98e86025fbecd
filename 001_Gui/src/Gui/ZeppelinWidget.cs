/*
 * Draws a zeppelin on the concerts timeline that wraps a ZeppelinModeWidget, bobs up and down, and
 * drifts right toward its concert's timeline position. init hands the concert and two callbacks to
 * the mode widget. The started callback sends the zeppelin to the end of the path and schedules a
 * data request after 60 seconds; the status callback schedules one after 8 seconds once the
 * concert is in progress. OnUpdate moves X toward _pathEnd at _speed. When idle and allowed to
 * move, it picks a new target after a random 30 to 300 seconds. Pending request tweens are killed
 * on destroy.
 */
using System;
using GameUtils;
using Logic;
using TweenEngine;
using UnityEngine;
using Animations;

namespace Gui
{
	[TypeName("Zeppelin")]
	public sealed class ZeppelinWidget : CanvasWidget
	{
		private const float MIN_MOVE_TIME = 30.0f;
		private const float MAX_MOVE_TIME = 300.0f;
		private const float AMPLITUDE = 40.0f;
		private const float DELTA_PERIOD = 0.6f;
		private const float PERIOD = 5.0f;
		

		[BindWidget("switch_mode")]
		private ZeppelinModeWidget _zeppMode;
		[BindWidget("button_info")]
		private ButtonWidget _btnInfo;

		//-------------------------------------------
		private float _time;
		private float _moveTimeOut;
		
		//Move
		private bool _move;
		private float _pathEnd;
		private float _speed = AMPLITUDE;
		private bool _canMove = true;
		
		private Tween _startDelayTween;
		private Tween _inProgressDelayTween;
		/// <summary>
		/// Static, so it is shared by all zeppelins; each init adds a fixed step so their bobbing
		/// phases differ.
		/// </summary>
		private static float _period = 0;
		//-------------------------------------------
		
		public ZeppelinWidget()
		{
		}
		
		//-------------------------------------------
		
		//-------------------------------------------
		
		//interface
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_btnInfo.pressed += _buttonHandler;
			
			_moveTimeOut = UnityEngine.Random.Range(MIN_MOVE_TIME, MAX_MOVE_TIME);
		}
		
		protected override void _OnDestroy()
		{
			_killDelayTween(ref _startDelayTween);
			_killDelayTween(ref _inProgressDelayTween);
			base._OnDestroy();
		}
		
		public void init(ConcertData data)
		{
			_zeppMode.init(data, new Action(_handleStarted), new Action(_handleStatusChanged));
			
			//update shining
			_time = _period;
			_period += 0.95492965f;
		}
		
		public void updateTickets(int count)
		{
			_zeppMode.updateTickets(count);
		}
		
		public ConcertData getData()
		{
			return _zeppMode.getData();
		}
		
		public void setMode(string state)
		{
			_zeppMode.setMode(state);
			// Results mode stops new idle drifts, but a move already under way finishes.
			if(state == "results")
			{
				_canMove = false;
			} else {
				_canMove = true;
			}
		}
		
		///////////////Logic////////////////
		private void _buttonHandler(ButtonWidget button)
		{
			if (button == _btnInfo)
			{
				// setup and show hint widget
				ConcertHintForm hint = ConcertHintForm.show(_zeppMode.getData());
				hint.SetHintedPos (_btnInfo.LocalToScreen (Geom2d.Vector.Zero));
			}
		}
		
		private float ComputeTimelinePosition()
		{
			// The target is 10000 minus the widget width plus timeToPos of the time until start.
			// After the start, an extra 600 is added.
			float currentPos = 10000.0f - Width;
			DateTime serverTime = GameCore.LogicSession.serverTime;
			DateTime start = Logic.LogicSession.UnixTimeToDateTime(_zeppMode.getData().stm * 1000.0);
			TimeSpan delta = start - serverTime;
			if (start > serverTime)
			{
				currentPos += ConcertsForm.timeToPos(delta, 0.0f);
			}
			else
			{
				currentPos += 600.0f + ConcertsForm.timeToPos(delta, 0.0f);
			}
			return currentPos;
		}
		
		private void _handleStarted()
		{
			_moveTimeOut = UnityEngine.Random.Range(MIN_MOVE_TIME, MAX_MOVE_TIME);
			
			// Path end is timeToPos of a zero span with 10600 as its second argument.
			_pathEnd = ConcertsForm.timeToPos(TimeSpan.Zero, 10600.0f);
			_move = true;
			
			_delayedRequest(60.0f, ref _startDelayTween);
		}
		
		private void _handleStatusChanged()
		{
			//refresh results
			if (_zeppMode.getStatus() == ZeppelinModeWidget.IN_PROGRESS)
			{
				_delayedRequest(8.0f, ref _inProgressDelayTween);
			}
		}
		
		private void _delayedRequest(float delay, ref Tween tween)
		{
			// Killing the old tween first keeps at most one pending request per slot.
			_killDelayTween(ref tween);
			tween = Tween.Call(delegate(int type, TweenEngine.IBaseTween source) {
				// The request is skipped if the mode widget's data has been cleared by then.
				if (_zeppMode.getData() != null)
				{
					ConcertHandler.sendRequest(_zeppMode.getData().id, true);
				}
			}
			            ).Delay(delay).Start(TweenManagerAccessor.Manager());
		}
		
		private void _killDelayTween(ref Tween tween)
		{
			if (tween != null)
			{
				tween.Kill();
				tween = null;
			}
		}
		
		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
			
			//update shining
			_time += Time.deltaTime * 0.25f;
			
			if (_move)
			{
				float move = Time.deltaTime * _speed;
				// Min clamps X at the target, so a target left of X snaps X there in one frame. At
				// speed 40 and 60 fps, each frame moves about 0.67.
				X = Mathf.Min(X + move, _pathEnd);
				_move = X < _pathEnd;
			}
			
			if (!_move && _canMove)
			{
				_moveTimeOut -= Time.deltaTime;
				if (_moveTimeOut < 0)
				{
					_moveTimeOut = UnityEngine.Random.Range(MIN_MOVE_TIME, MAX_MOVE_TIME);
					_pathEnd = ComputeTimelinePosition();
					_move = true;
				}
			}
			
			// update hover movement
			float dy = AMPLITUDE * Mathf.Sin((_time + _period) * 2 * (float)Math.PI / PERIOD);
			
			ClearTransform();
			ApplyTransform(Matrix2D.Translate(0.0f, dy));
		}
	}
}
