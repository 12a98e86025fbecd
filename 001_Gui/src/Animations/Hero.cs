/*
 * Drives an animated hero character on top of AnimationObject: it picks the action label to play,
 * reports frames and labels to listeners, and plays sounds named by "snd_" labels. It also
 * attaches, scales and removes status-effect animations on the hero's symbol tree. Action changes
 * requested while a script runs are stored and applied in EndScriptExecution. Each change of
 * action goes through ActionUpdate, which turns off stun, sleep and paralysis and lifts the
 * attached common effects off around the subclass's OnActionUpdate. Effects started by name come
 * from a fixed table, with one cached instance per name.
 */
using System;
using UnityEngine;
using TweenEngine;
using Logic;

namespace Animations
{
	public abstract class Hero : AnimationObject
	{
		/// <summary>
		/// Fallback side, in animation units, of the sizing box used until Construct reads the real
		/// "size" child.
		/// </summary>
		private const int DEFAULT_UNIT_SIZE = 45;

		/// <summary>
		/// Action requested during script execution; null means nothing is pending.
		/// </summary>
		private string mScheduledActionName = null;
		protected string mActionName = string.Empty;

		// Hero effects
		protected CAnimation mStunEffect = null;
		protected CAnimation mSleepEffect = null;
		protected CAnimation mParalyzeEffect = null;
		protected CAnimation mFreezeEffect = null;
		protected CAnimation mNetEffect = null;

		protected CAnimation mForceFieldEffect = null;
		// common effects
		private CAnimation[] mCommonEffects = new CAnimation[COMMON_EFFECTS_COUNT];
		/// <summary>
		/// Per slot, the layer flag last passed to StartEffect, reused when ActionUpdate re-adds
		/// the effect.
		/// </summary>
		private bool[] mCommonEffectsIsBack = new bool[COMMON_EFFECTS_COUNT];

		/// <summary>
		/// Box whose height maps a wanted pixel height to Zoom, and whose width gives Width.
		/// </summary>
		private Geom2d.Rect mSizerBBox = new Geom2d.Rect(0f, 0f, DEFAULT_UNIT_SIZE, DEFAULT_UNIT_SIZE);

		public Hero()
		{
			ResetData();
		}

		protected abstract void OnActionUpdate();

		public abstract bool IsPet { get; }

		private static string[] vCommonEffectNames = {
			"effect_fire",
			"effect_bleeding",
			"effect_curse",
			"effect_hurt_electro",
			"effect_weakness",
			"effect_resurrect",
			"effect_shoot3",
			"effect_robotics",
			"effect_money_power",
			"effect_sword_heal"
		};
		/// <summary>
		/// Declared after vCommonEffectNames because static initializers run in textual order.
		/// Placed earlier, it would read a null array.
		/// </summary>
		private static int COMMON_EFFECTS_COUNT = vCommonEffectNames.Length;

		/// <summary>
		/// Only mutes "snd_" labels in Update; label events are still dispatched.
		/// </summary>
		public bool IsSilent
		{
			get
			{
				return mIsSilent;
			}

			set
			{
				mIsSilent = value;
			}
		}

		/// <summary>
		/// Clears every cached effect and drops the references so later setters instantiate fresh
		/// ones. mCommonEffectsIsBack is left as it is.
		/// </summary>
		private void ResetData()
		{
			if (mCommonEffects != null)
			{
				for (int i = 0; i < COMMON_EFFECTS_COUNT; ++i)
					if (mCommonEffects[i] != null)
						mCommonEffects[i].Clear();
			}
			mCommonEffects = new CAnimation[COMMON_EFFECTS_COUNT];

			if (mStunEffect != null)
			{
				mStunEffect.Clear();
				mStunEffect = null;
			}
			if (mSleepEffect != null)
			{
				mSleepEffect.Clear();
				mSleepEffect = null;
			}
			if (mParalyzeEffect != null)
			{
				mParalyzeEffect.Clear();
				mParalyzeEffect = null;
			}
			if (mFreezeEffect != null)
			{
				mFreezeEffect.Clear();
				mFreezeEffect = null;
			}
			if (mNetEffect != null)
			{
				mNetEffect.Clear();
				mNetEffect = null;
			}
			if (mForceFieldEffect != null)
			{
				mForceFieldEffect.Clear();
				mForceFieldEffect = null;
			}
		}

		/// <summary>
		/// Releases the effect animations before the base object is torn down.
		/// </summary>
		public override bool Deconstruct()
		{
			this.ResetData();

			return base.Deconstruct();
		}

		/// <summary>
		/// A deferred name is set through Action after the base method runs, so it goes through the
		/// normal setter path.
		/// </summary>
		protected override void EndScriptExecution()
		{
			base.EndScriptExecution();

			if (mScheduledActionName != null)
			{
				Action = mScheduledActionName;
				mScheduledActionName = null;
			}
		}

		/// <summary>
		/// With the default 45-unit box, a height of 90 gives Zoom 2 and Width 90.
		/// </summary>
		public void SetSize(int height)
		{
			Zoom = height / mSizerBBox.Height;
		}

		public float Width
		{
			get
			{
				return Zoom * mSizerBBox.Width;
			}
		}

		/// <summary>
		/// Passing true narrows the list to the current action only; false passes null.
		/// </summary>
		public void Construct(bool bStripRedundantAnims)
		{
			Construct(bStripRedundantAnims ? new string[] { Action } : null);
		}

		public virtual void Construct(string[] usedAnims)
		{
			// Without a loaded animation nothing is measured and OnConstructed isn't called.
			if (mAnimation != null)
			{
				mSizerBBox = GetChildBBox("size");
				OnConstructed();
			}
		}

		public override void Update()
		{
			if (mAnimation != null && mIsPlaying)
			{
				var anims = Anims;
				if (anims != null)
				{
					// The frame event is only allocated when someone listens for it.
					if (hasEventListeners(GameEvent.OnFrame))
						dispatchEvent(new HeroOnFrameEvent(anims.CurrentFrame, anims.TotalFrames));
					string label = anims.CurLabel;
					if (label != null)
					{
						if (!mIsSilent)
						{
							// A label "snd_hit" plays "sounds/hit"; the suffix "win" is never
							// played from here.
							if (label.StartsWith("snd_"))
							{
								string sound = label.Substring("snd_".Length);
								if (sound != "win")
									Audio.SoundManager.PlaySound("sounds/" + sound);
							}
						}
						dispatchEvent(new HeroOnLabelEvent(label));
					}
				}
			}

			base.Update();
			// Runs after base.Update so the shadow is put back on its "hd" frame after every
			// advance.
			UpdateShadow();
		}

		private void UpdateShadow()
		{
			if (mAnimation != null)
			{
				var shadowPath = new SearchPath("anims.shadow");
				if (mAnimation.IsExists(shadowPath))
				{
					mAnimation.GoToFrame(shadowPath, "hd");
				}
			}
		}

		public string Action
		{
			get
			{
				return mActionName;
			}
			set
			{
				// Inside script execution only the request is stored, and the current action stays
				// as it is.
				if (!InScriptExecution)
				{
					if (value != mActionName && Log.IsActive)
						Log.d("Change Hero action to {0}", value);
					// The name is stored even when no such label exists, but the tree is only
					// rebuilt for an existing label or the empty string.
					mActionName = value;
					if (mAnimation != null)
					{
						if (mAnimation.IsLabelExists(value) || value == string.Empty)
						{
							clearHandlers();
							stopEyesAnim();
							ActionUpdate();
						}
					}
				}
				else
				{
					mScheduledActionName = value;
				}
			}
		}

		public void playEyesAnim()
		{
			playEyesAnim(-1);
		}
		
		public void playEyesAnim(int frame)
		{
		}
		
		public void stopEyesAnim()
		{
			stopEyesAnim(-1);
		}
		
		public void stopEyesAnim(int frame)
		{
		}
		
		private static SearchPath _eyesPathMain = new SearchPath("anims.head.face.eyes");		
		private static SearchPath _eyesPathOther = new SearchPath("anims.head_play.head_shake.head.face.eyes");
		
		/// <summary>
		/// Tries the main head path first and the "head_play" variant second; neither path means
		/// nothing plays.
		/// </summary>
		private void _playEyes(int frame, sbyte speed)
		{
			if (mAnimation.IsExists(_eyesPathMain))
			{
				mAnimation.GoToFrame(_eyesPathMain, frame);
				mAnimation.Play(_eyesPathMain, speed, false);
			}
			else if (mAnimation.IsExists(_eyesPathOther))
			{
				mAnimation.GoToFrame(_eyesPathOther, frame);
				mAnimation.Play(_eyesPathOther, speed, false);
			}
		}

		public void GoToFrame(int frame)
		{

			if (mAnimation != null)
			{
				mAnimation.GoToFrame(new SearchPath("anims"), frame);
			}
		}

		public void GoToFrame(string frame)
		{

			if (mAnimation != null)
			{
				mAnimation.GoToFrame(new SearchPath("anims"), frame);
			}
		}

		public bool IsValidAction(string sName)
		{
			return (mAnimation != null && mAnimation.IsLabelExists(sName));
		}
		
		public void PauseAnimation()
		{
			if (mAnimation != null)
			{
				var anims = Anims;
				if (anims != null)
				{
					// The first argument of Play is the speed, so 0 holds "anims" on its current
					// frame.
					anims.Play(0, false);
				}
			}
		}

		/// <summary>
		/// Going through the empty string forces the setter to rebuild twice, so the current action
		/// restarts even though its name is unchanged.
		/// </summary>
		public void ResetAction()
		{
			if (mAnimation != null)
			{
				string cur = Action;
				Action = string.Empty;
				Action = cur;
			}
		}

		/// <summary>
		/// Stun is only switched off when it is on; sleep and paralysis are always set false, which
		/// detaches them if attached. Freeze, net and force field are left alone.
		/// </summary>
		protected void ActionUpdate()
		{
			if (StunEffect)
				StunEffect = false;
			SleepEffect = false;
			ParalyzeEffect = false;

			bool[] needToAttach = new bool[mCommonEffects.Length];
			if (mAnimation != null) 
			{
				for (int i = 0; i < mCommonEffects.Length; ++i)
				{
					needToAttach[i] = false;
					if (mCommonEffects[i] != null)
					{
						// Only effects attached to a parent are lifted off. They are re-added
						// after OnActionUpdate, in the layer recorded by StartEffect.
						if (mCommonEffects[i].Root.Parent != null)
						{
							mAnimation.DeattachChild(new SearchPath(mCommonEffects[i].Name));
							needToAttach[i] = true;
						}
					}
				}
			}

			OnActionUpdate();

			if (mAnimation != null)
			{
				UpdateShadow();
				for (int i = 0; i < mCommonEffects.Length; ++i)
				{
					if (needToAttach[i])
						mAnimation.AddChildTo(SearchPath.Root, mCommonEffectsIsBack[i], mCommonEffects[i], true);
				}
			}
		}

		/// <summary>
		/// Progress of the "anims" child as computed by the base GetProgress.
		/// </summary>
		public float ActionProgress
		{
			get
			{
				return GetProgress(Anims);
			}
		}

		public int CurFrame
		{
			get
			{
				if (mAnimation != null)
				{
					var anims = Anims;
					if (anims != null)
						return anims.CurrentFrame;
				}
				return 0;
			}
		}

		public int TotalFrames
		{
			get
			{
				if (mAnimation != null)
				{
					var anims = Anims;
					if (anims != null)
						return anims.TotalFrames;
				}
				return 0;
			}
		}

		/// <summary>
		/// Labels of the root symbol, which is where Action names are looked up; Labels below reads
		/// the "anims" child instead.
		/// </summary>
		public LabelsList ActionsLabels
		{
			get
			{
				if (mAnimation != null)
					return mAnimation.Root.Labels;
				return null;
			}
		}
		public LabelsList Labels
		{
			get
			{
				var anims = Anims;
				if (anims != null)
					return anims.Labels;
				return null;
			}
		}
		private ISymbol Anims
		{
			get
			{
				if (mAnimation != null)
					return mAnimation.FindChild(new SearchPath("anims"));
				return null;
			}
		}

		public bool IsChildExists(string path)
		{
			if (mAnimation != null)
			{
				return mAnimation.IsExists(new SearchPath(path));
			}
			return false;
		}

		/// <summary>
		/// Switching the action temporarily runs the setter twice, so handlers are cleared and
		/// ActionUpdate runs (turning off stun, sleep and paralysis) on the way in and on the way
		/// back.
		/// </summary>
		public float GetShiftOffset(string actionName)
		{
			float res = 0.0f;
			if (mAnimation != null)
			{
				string save = null;
				if (actionName != null)
				{
					save = mActionName;
					Action = actionName;
				}

				var shiftNode = mAnimation.FindChild(new SearchPath("anims.shift"));
				if (shiftNode != null)
				{
					var bbox = shiftNode.GetBounds(false);
					// The node counts as left-facing when its left edge lies at least half its
					// width left of the origin: a box from -30 to 10 (width 40) gives -30 <= -20,
					// so the result is negative.
					bool isLeft = bbox.pt00.x <= -bbox.Width*0.5f;
					bbox = shiftNode.GetBounds(true);
					res = bbox.Width;
					if (isLeft)
						res = -res;
				}

				if (actionName != null)
					Action = save;

				return res;
			}
			return res;
		}

		// Effects
		public bool StunEffect
		{
			get
			{
				return mAnimation != null && mStunEffect != null && mStunEffect.Visible;
			}
			set
			{
				// True exactly when IsPet equals mFlip; CalibrateEffect then mirrors the effect
				// horizontally.
				bool bFlip = (IsPet && mFlip) || (!IsPet && !mFlip);
				SetupEffect(value, ref mStunEffect, "effect_stun", bFlip);
			}
		}
		
		public bool SleepEffect
		{
			get
			{
				return mAnimation != null && mSleepEffect != null && mSleepEffect.Visible;
			}
			set
			{
				bool bFlip = (IsPet && mFlip) || (!IsPet && !mFlip);
				SetupEffect(value, ref mSleepEffect, "effect_sleep", bFlip);
			}
		}

		public bool ParalyzeEffect
		{
			get
			{
				return mAnimation != null && mParalyzeEffect != null && mParalyzeEffect.Visible;
			}
			set
			{
				if (mAnimation != null)
				{
					if (mParalyzeEffect == null)
					{
						// Instantiated once and hidden; later calls only attach or detach the same
						// instance.
						mParalyzeEffect = AniManager.Instantiate("effect_paralysis");
						mParalyzeEffect.Visible = false;
					}

					var effectRoot = mParalyzeEffect.Root;
					if (value)
					{
						var rootRoot = mAnimation.Root;
						var rootAnims = rootRoot.GetChild("anims");
						if (effectRoot.Parent != mAnimation.Root)
						{
							// Added with the layer flag true, the same flag StartEffect calls
							// toBack, unlike the freeze and shield effects.
							mAnimation.AddChildTo(new SearchPath(string.Empty, 0), true, mParalyzeEffect, true);
							// Scaled to the height of "anims", with at least 80 units per side;
							// see CalibrateEffect.
							CalibrateEffect(mParalyzeEffect, rootRoot, rootAnims, false, false, 80, -1f, false);
							mParalyzeEffect.Play(1, true);
							mParalyzeEffect.Visible = true;
						}
					}
					else
					{
						if (effectRoot.Parent == mAnimation.Root)
						{
							mAnimation.ExtractChild(new SearchPath("effect_paralysis")).Clear();
							mParalyzeEffect.Visible = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Root of the net effect, the node on which its idle and finish commands dispatch OnIdle
		/// and OnFinish.
		/// </summary>
		public Logic.IEventDispatcher NetEffectEventDispatcher
		{
			get
			{
				if (mNetEffect != null)
				{
					var root = mNetEffect.Root;
					return root;
				}
				else
					return null;
			}
		}
		
		public bool NetEffect
		{
			get
			{
				return mAnimation != null && mNetEffect != null && mNetEffect.Visible;
			}
			set
			{
				if (mAnimation != null)
				{
					if (mNetEffect == null)
					{
						mNetEffect =  AniManager.Instantiate("effect_huntsman");
						mNetEffect.Visible = false;

						// At the "act" label (frame 1 if absent) the effect stops itself and
						// reports OnIdle.
						var idleCR = new CommandRTDelegate(symbol =>
						                          {
							symbol.Play(0, false);
							symbol.dispatchEvent(new Logic.Event(GameEvent.OnIdle));
							Log.d("ON IDLE");
							return false;
						});
						// At the last frame it stops, reports OnFinish and detaches itself from
						// the hero.
						var finishCR = new CommandRTDelegate(symbol =>
						                            {
							symbol.Play(0, false);
							symbol.dispatchEvent(new Logic.Event(GameEvent.OnFinish));
							Log.d("ON FINISH");
							mAnimation.ExtractChild(new SearchPath("effect_huntsman")).Clear();
							return false;
						});

						var traversePath = SearchPath.Root;
						int frame;
						if (!mNetEffect.Root.Labels.TryToFind("act", out frame))
							frame = 1;
						mNetEffect.AttachCommand(traversePath, frame, idleCR);
						mNetEffect.AttachCommand(traversePath, mNetEffect.Length(traversePath), finishCR);
					}
					var effectRoot = mNetEffect.Root;
					if (value)
					{
						var rootRoot = mAnimation.Root;
						if (effectRoot.Parent != mAnimation.Root)
						{
							var rootBBox = rootRoot.GetBounds(true);
							mAnimation.AddChildTo(SearchPath.Root, false, mNetEffect, true);
							mNetEffect.ResetAndSetSpeed(1);
							mNetEffect.Visible = true;

							var effectBBox = effectRoot.GetBounds(rootRoot, Matrix2D.identity, false);
							// A hero 100 units wide and an effect 50 wide give a scale of 2.3, so
							// the net covers 15% more than the hero's width.
							float scale = 1.15f * rootBBox.Width / effectBBox.Width;
							effectRoot.CurTransformModifier = new TransformChangeModifier(Matrix2D.Scale(scale, scale));
						}
					}
					else
					{
						if (effectRoot.Parent == mAnimation.Root)
						{
							var hunterFinishPath = new SearchPath("effect_huntsman");
							// Hiding doesn't detach at once: the effect plays from "end" and the
							// finish command detaches it at the last frame.
							mAnimation.GoToFrame(hunterFinishPath, "end");
							mAnimation.Play(hunterFinishPath, 1, false);
							mNetEffect.Visible = false;
						}
					}
				}
			}
		}


		/// <summary>
		/// Returns the "anim" child, while the freeze commands dispatch on the parent of the "anim"
		/// node they run on.
		/// </summary>
		public Logic.IEventDispatcher FreezeEffectEventDispatcher
		{
			get
			{
				if (mFreezeEffect != null)
				{
					var root = mFreezeEffect.Root.GetChild("anim");
					return root;
				}
				else
					return null;
			}
		}
		
		public bool FreezeEffect
		{
			get
			{
				return mAnimation != null && mFreezeEffect != null && mFreezeEffect.Visible;
			}
			set
			{
				if (mAnimation != null)
				{
					if (mFreezeEffect == null)
					{
						mFreezeEffect =  AniManager.Instantiate("effect_ice");
						mFreezeEffect.Visible = false;
						
						// Commands run on the "anim" child, so both it and its parent are stopped.
						var idleCR = new CommandRTDelegate(symbol =>
						                          {
							symbol.Play(0, false);
							symbol.Parent.Play(0, false);
							symbol.Parent.dispatchEvent(new Logic.Event(GameEvent.OnIdle));
							Log.d("ON IDLE");
							return false;
						});
						var finishCR = new CommandRTDelegate(symbol =>
						                            {
							symbol.Play(0, false);
							symbol.Parent.Play(0, false);
							symbol.Parent.dispatchEvent(new Logic.Event(GameEvent.OnFinish));
							Log.d("ON FINISH");
							mAnimation.ExtractChild(new SearchPath("effect_ice")).Clear();
							mFreezeEffect.Visible = false;
							return false;
						});
						
						var traversePath = new SearchPath("anim");
						// Idle fires at the "idle" label of "anim"; the finish command fires at
						// its last frame, detaches the effect and hides it.
						mFreezeEffect.AttachCommand(traversePath, "idle", idleCR);
						mFreezeEffect.AttachCommand(traversePath, mFreezeEffect.Length(traversePath), finishCR);
					}
					var effectRoot = mFreezeEffect.Root;
					if (value)
					{
						var rootRoot = mAnimation.Root;
						var rootAnims = rootRoot.GetChild("anims");
						if (effectRoot.Parent != mAnimation.Root)
						{
							mAnimation.AddChildTo(new SearchPath(string.Empty, 0), false, mFreezeEffect, true);
							mFreezeEffect.ResetAndSetSpeed(1);
							mFreezeEffect.Visible = true;
							CalibrateEffect(mFreezeEffect, rootRoot, rootAnims, false, false, -1, -1f, false);
						}
					}
					else
					{
						if (effectRoot.Parent == mAnimation.Root)
						{
							// Plays from "end" to the last frame, where the finish command removes
							// the effect.
							var finishPath = new SearchPath("effect_ice.anim");
							mAnimation.GoToFrame(finishPath, "end");
							mAnimation.Play(finishPath, 1, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only replays when the shield is visible and still attached to the hero root.
		/// </summary>
		public void ForceFieldEffectAnimate()
		{
			if (ForceFieldEffect && mAnimation.Root == mForceFieldEffect.Root.Parent)
			{
				mForceFieldEffect.Root.CurLabel = "damage";
				mForceFieldEffect.Root.Play(1, false);
			}
		}

		public Logic.IEventDispatcher ForceFieldEffectEventDispatcher
		{
			get
			{
				if (mForceFieldEffect != null)
				{
					var root = mForceFieldEffect.Root.GetChild("anim");
					return root;
				}
				else
					return null;
			}
		}

		public bool ForceFieldEffect
		{
			get
			{
				return mAnimation != null && mForceFieldEffect != null && mForceFieldEffect.Visible;
			}
			set
			{
				if (mAnimation != null)
				{
					if (mForceFieldEffect == null)
					{
						mForceFieldEffect = AniManager.Instantiate("effect_robogirl_shield");
						mForceFieldEffect.Visible = false;
						
						var idleCR = new CommandRTDelegate(symbol =>
						{
							// The shield only reports idle and keeps playing; the finish command
							// removes and hides it.
							symbol.Parent.dispatchEvent(new Logic.Event(GameEvent.OnIdle));
							Log.d("ON IDLE");
							return false;
						});
						var finishCR = new CommandRTDelegate(symbol =>
						{
							mAnimation.ExtractChild(new SearchPath("effect_robogirl_shield")).Clear();
							mForceFieldEffect.Visible = false;
							return false;
						});
						
						var traversePath = new SearchPath("anim");
						mForceFieldEffect.AttachCommand(traversePath, "idle", idleCR);
						mForceFieldEffect.AttachCommand(traversePath, mForceFieldEffect.Length(traversePath), finishCR);
					}
					var effectRoot = mForceFieldEffect.Root;
					if (value)
					{
						if (effectRoot.Parent != mAnimation.Root)
						{
							mAnimation.AddChildTo(new SearchPath(string.Empty, 0), false, mForceFieldEffect, true);
							mForceFieldEffect.ResetAndSetSpeed(1);
							mForceFieldEffect.Visible = true;
						}
					}
					else
					{
						if (effectRoot.Parent == mAnimation.Root)
						{
							var finishPath = new SearchPath("effect_robogirl_shield.anim");
							// Hiding jumps to the "finish" label, and the effect removes itself
							// when its last frame is reached.
							mAnimation.GoToFrame(finishPath, "finish");
							mAnimation.Play(finishPath, 1, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only names in vCommonEffectNames are accepted; any other name returns null and plays
		/// nothing. The returned root is where OnFinish is dispatched.
		/// </summary>
		public Logic.IEventDispatcher StartEffect(string name, bool toBack, Action onAct, IDataParams data)
		{
			if (mAnimation != null)
			{
				int id = CommonEffectId(name);
				if (id != -1)
				{
					CAnimation effect = null;
					// One instance per name is reused across calls.
					if (mCommonEffects[id] == null)
					{
						effect = mCommonEffects[id] = AniManager.Instantiate(name);
					}
					else
					{
						effect = mCommonEffects[id];
					}

					// Stored so ActionUpdate can re-add the effect on the same layer.
					mCommonEffectsIsBack[id] = toBack;
					effect.Root.Visible = true;
					mAnimation.AddChildTo(SearchPath.Root, toBack, effect, true);
					effect.ResetAndSetSpeed(1);

					var path = new SearchPath("anim");
					var snode = effect.FindChild(path);
					CommandRTDelegate.SymbolAction OnAct = symbol =>
					{
						if (onAct != null)
							onAct();
						return true;
					};
					int frame;
					// The act callback fires at the "act" label of "anim", or at frame 1 if there
					// is none.
					if (!snode.Labels.TryToFind("act", out frame))
						frame = 1;
					effect.AttachCommand(path, frame, new CommandRTDelegate(OnAct));
					// Reassigning OnAct doesn't affect the command built above, since that
					// delegate value was already passed to it.
					OnAct = symbol =>
					{
						var parent = symbol.Parent;
						parent.dispatchEvent(new Logic.Event(GameEvent.OnFinish));
						parent.Visible = false;
						// Removes the effect by the full name of the "anim" node's parent, which
						// hides and clears it after reporting OnFinish.
						mAnimation.ExtractChild(new SearchPath(parent.FullName)).Clear();
						return true;
					};
					effect.AttachCommand(path, snode.TotalFrames, new CommandRTDelegate(OnAct));

					// Calibration options: "cm" picks the scale by the larger side, "cw" by width,
					// "override_scale" sets the scale directly, and "prevent_flip" copies the
					// hero's Flip into the mirroring.
					if (data != null && data.If("calibrate"))
					{
						var root = mAnimation.Root;
						var anims = Anims;

						bool prevent_flip = (bool)data.Get("prevent_flip", false);
						bool flip = false;
						if (prevent_flip)
							flip = Flip;

						CalibrateEffect(effect, root, anims, (bool)data.Get("cm", false), (bool)data.Get("cw", false),
							-1, (float)data.Get("override_scale", -1f), flip);
					}
					
					// The sound path reuses the effect name, so "effect_fire" plays
					// "sounds/effect_fire".
					Audio.SoundManager.PlaySound("sounds/" + name);
					return effect.Root;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Linear search over the name table; -1 means not a common effect.
		/// </summary>
		private static int CommonEffectId(string name)
		{
			for (int i = 0; i < COMMON_EFFECTS_COUNT; ++i)
				if (vCommonEffectNames[i] == name)
					return i;
			return -1;
		}
		
		/// <summary>
		/// Shows or hides an effect inside "anims.head.stun_area" and returns whether it ended up
		/// requested as shown; a hero without that node can't show it.
		/// </summary>
		private bool SetupEffect(bool bShow, ref CAnimation effectAnimation, string sEffectName, bool bFlip)
		{
			if (mAnimation != null)
			{
				if (effectAnimation == null)
				{
					effectAnimation = AniManager.Instantiate(sEffectName);
					effectAnimation.Visible = false;
				}
				if (!mAnimation.IsExists(new SearchPath("anims.head.stun_area")))
				{
					// no saucer
					bShow = false;
				}

				var effectRoot = effectAnimation.Root;
				if (bShow)
				{
					// The full-name check makes repeated show calls cheap once the effect sits
					// under stun_area.
					if (effectRoot.FullName != "anims.head.stun_area." + sEffectName)
					{
						var headNode = mAnimation.FindChild(new SearchPath("anims.head"));
						var saucerNode = headNode.GetChild("stun_area");
						// The effect is first placed under "anims.head" so that it and stun_area
						// are measured in head space. It is then extracted and re-added under
						// stun_area with that scale.
						mAnimation.AddChildTo(new SearchPath("anims.head"), false, effectAnimation, true);
						CalibrateEffect(effectAnimation, headNode, saucerNode, true, false, -1, -1f, bFlip);
						mAnimation.ExtractChild(new SearchPath("anims.head." + sEffectName)).Clear();
						mAnimation.AddChildTo(new SearchPath("anims.head.stun_area"), false, effectAnimation, true);

						effectAnimation.Play(1, true);
						effectAnimation.Visible = true;
					}
				}
				else
				{
					string path = "anims.head.stun_area." + sEffectName;
					if (effectRoot.FullName == path)
					{
						mAnimation.ExtractChild(new SearchPath(path)).Clear();

						effectAnimation.Visible = false;
					}
				}
			}
			return bShow;
		}
		
		/// <summary>
		/// Scales an effect so its box matches src, with both measured in the space of parent. A
		/// positive overrideScale skips measuring.
		/// </summary>
		private void CalibrateEffect(CAnimation effect, ISymbol parent, ISymbol src, bool useMax, bool useWidth, int minSize, float overrideScale, bool bFlip)
		{
			var srcBBox = src.GetBounds(parent, Matrix2D.identity, false);
			var effBBox = effect.Root.GetBounds(parent, Matrix2D.identity, false);
			
			float scale = 1;
			if (overrideScale <= 0)
			{
				// An "anim.bound" child, when present, replaces the effect's full bounds as the
				// box to fit.
				var effectSize = effect.FindChild(new SearchPath("anim.bound"));
				if (effectSize != null)
				{
					effBBox = effectSize.GetBounds(parent, Matrix2D.identity, false);
				}

				// minSize only raises a side: src 40x60 with minSize 80 gives 80x80. An effect box
				// of 20x40 then gives scalex 4 and scaley 2, and by default the scale by height,
				// 2, is used.
				float width  = (minSize > 0 && minSize > srcBBox.Width ? minSize : srcBBox.Width);
				float height = (minSize > 0 && minSize > srcBBox.Height ? minSize : srcBBox.Height);
				float scalex = width / effBBox.Width;
				float scaley = height / effBBox.Height;
				if (useMax)
					scale = srcBBox.Width > srcBBox.Height ? scalex : scaley;
				else if (useWidth)
					scale = scalex;
				else
					scale = scaley;
			}
			else
			{
				var parentSymbol = parent as Symbol;
				// Divides by the parent's vertical scale so the effect's on-screen scale comes out
				// as overrideScale.
				scale = overrideScale / parentSymbol.ScaleY;
			}
			
			// Mirroring negates only the x scale, so the effect keeps its size.
			effect.Root.CurTransformModifier = new TransformChangeModifier(Matrix2D.Scale(bFlip ? -scale : scale, scale));
		}

		public void ApplyColorEffect(ColorTransform color, float transitionTime = 0, float delay = 0, Action onFinish = null)
		{
			if (mAnimation != null)
			{
				var anim = Anims;
				if (anim != null)
				{
					// Zero or negative time applies the color at once and never calls onFinish.
					if (transitionTime <= 0)
					{
						anim.CurColorModifier = new ColorModifier(color);
					}
					else
					{
						if (anim.CurColorModifier == null)
						{
							// Tweens need an existing modifier to animate from, and they start
							// from the void transform.
							anim.CurColorModifier = new ColorModifier(ColorTransform.VoidTransform);
						}
						SymbolTweenAccessor.Registrate();
						var sm = new SymbolModifier(anim);
						// Channel groups 1, 2 and 3 tween the RGB shift, the RGB scale, and alpha
						// scale with alpha shift. Only the third one reports completion to
						// onFinish.
						Tween.To(sm, 1, transitionTime).Delay(delay).Target(color.Shift.r, color.Shift.g, color.Shift.b).Start(TweenManagerAccessor.Manager());
						Tween.To(sm, 2, transitionTime).Delay(delay).Target(color.Scale.r, color.Scale.g, color.Scale.b).Start(TweenManagerAccessor.Manager());
						Tween.To(sm, 3, transitionTime).Delay(delay).Target(color.Scale.a, color.Shift.a)
							.Start(TweenManagerAccessor.Manager()).SetCallback(
						(type, source) =>
						{
							if (type == TweenCallback.COMPLETE)
							{
								if (onFinish != null)
									onFinish();
							}
						});
					}
				}
			}
		}

		/// <summary>
		/// Set while a caller-supplied modifier is on "anims", so a null from the caller only
		/// clears a modifier it installed itself.
		/// </summary>
		private bool mHasExternalTransformModifier = false;

		public void SetAnimsTransformModifier(TransformModifier transformModifier)
		{
			if (mAnimation != null)
			{
				var anim = Anims;
				if (transformModifier != null)
				{
					mHasExternalTransformModifier = true;
					anim.CurTransformModifier = transformModifier;
				}
				else if (mHasExternalTransformModifier)
				{
					mHasExternalTransformModifier = false;
					anim.CurTransformModifier = null;
				}
			}
		}

		private bool mIsSilent = false;
	}
}
