/*
 * Runs the lab upgrade sequence: a start animation, then one of three result animations. start
 * records the pending result and either plays the start groups or skips straight to onEnd. When
 * the start group completes, onEnd raises end and plays the result. When a result group completes,
 * onFinished raises finished.
 */
using System;
using UnityEngine;
using Gui;
using Gui.Animation;
using Audio;

namespace Gui
{
	public class LabArea
	{
		/// <summary>
		/// All states are nonzero, so a nextState of 0 means no result is pending.
		/// </summary>
		private const int NONE =								1;
		private const int START =								2;
		private const int SUCCESS =								3;
		private const int FAIL =								4;
		private const int BROKEN =								5;

		private AnimableWidget _animBack;

		private AnimationGroupWidget _animsStart;
		private AnimationGroupWidget _animsSuccess;
		private AnimationGroupWidget _animsFail;
		private AnimationGroupWidget _animsBroken;
		private AnimationGroupWidget _animsBubble;
		private AnimationGroupWidget _animsWhite;
		private AnimationGroupWidget _animsBlack;

		private int nextState;

		public LabArea(	AnimableWidget animBack,
						AnimationGroupWidget animsStart,
						AnimationGroupWidget animsSuccess,
						AnimationGroupWidget animsFail,
						AnimationGroupWidget animsBroken,
						AnimationGroupWidget animsBubble,
						AnimationGroupWidget animsWhite,
						AnimationGroupWidget animsBlack)
		{
			_animBack		= animBack;
			_animsStart		= animsStart;
			_animsSuccess	= animsSuccess;
			_animsFail		= animsFail;
			_animsBroken	= animsBroken;
			_animsBubble	= animsBubble;
			_animsWhite		= animsWhite;
			_animsBlack		= animsBlack;
			if (_animsStart != null)
				_animsStart.animationsComplete += onEnd;
			if (_animsSuccess != null)
				_animsSuccess.animationsComplete += onFinished;
			if (_animsFail != null)
				_animsFail.animationsComplete += onFinished;
			if (_animsBroken != null)
				_animsBroken.animationsComplete += onFinished;
		}
		
		public event System.Action end;
		public event System.Action finished;

		public void start(bool success, bool broken, bool fast)
		{
			// Success takes priority over broken; for example, success false and broken true gives
			// BROKEN.
			nextState = (success ? SUCCESS : (broken ? BROKEN : FAIL));
			// Fast mode skips the start animation and its sound.
			if (fast)
				onEnd(null);
			else
				setState(START, true);
		}

		private void setState(int state, bool play)
		{
			if (state == START)
			{
				if (_animsStart != null)
				{
					SoundManager.PlaySoundCoroutine("item_upgrade", false, true);
					if (_animsStart != null)
						_animsStart.StartFork();
					if (_animsBubble != null)
						_animsBubble.StartFork();
					if (_animBack != null)
						_animBack.StartAnimation("Lab_BgAnimStart");
				}
				else
					onEnd(null);
			}
			else
			{
				AnimationGroupWidget animsResult = null;
				AnimationGroupWidget animsColor = null;
				// The looping upgrade sound is stopped before any result sound starts.
				SoundManager.StopSound("item_upgrade", false);
				switch (state)
				{
				case SUCCESS:
					animsResult = _animsSuccess;
					animsColor = _animsWhite;
					_animBack.StartAnimation("Lab_BgAnimSuccess");
					SoundManager.PlaySoundCoroutine("item_up_success", false, true);
					break;
				case FAIL:
					animsResult = _animsFail;
					animsColor = _animsBlack;
					_animBack.StartAnimation("Lab_BgAnimFail");
					SoundManager.PlaySoundCoroutine("item_up_fail", false, true);
					break;
				case BROKEN:
					animsResult = _animsBroken;
					animsColor = _animsBlack;
					_animBack.StartAnimation("Lab_BgAnimBroken");
					SoundManager.PlaySoundCoroutine("item_up_fail", false, true);
					break;
				default:
					break;
				}
				
				// The color overlay plays only alongside a result group; without one, finished is
				// raised at once.
				if (animsResult != null)
				{
					animsResult.StartFork();
					if (animsColor != null)
						animsColor.StartFork();
				}
				else
					onFinished(null);
			}
		}

		private void onEnd(AnimableWidget widget)
		{
			// Only acts while a result is pending, so later start-group completions do nothing.
			if (nextState != 0)
			{
				if (end != null)
					end();
				// end is raised before the result animation begins; nextState is then cleared, so
				// each start call plays one result.
				setState(nextState, true);
				nextState = 0;
			}
		}

		private void onFinished(AnimableWidget widget)
		{
			if (finished != null)
				finished();
		}
	}
}
