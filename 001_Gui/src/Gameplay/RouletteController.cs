/*
 * Runs a 20-pocket prize roulette: it opens the roulette form, keeps its prizes and spin button in
 * step with RouletteModel, and animates the rocket to the pocket the model picks. A spin request
 * goes to RouletteModel.Spin, and the resulting spin-info change reaches HandleStateChange, which
 * starts SpinRoutine. The routine ends by offering the claim dialog. MainUi is null while no form
 * is open, and the animation and event handlers check it before touching the UI.
 */
using System.Collections;
using System.Collections.Generic;

using Common;

using Gui;
using static Gui.History;
using Gui.Roulette;

using Logic;
using Logic.Roulette;

using UnityEngine;

namespace Gameplay
{
	[DisallowMultipleComponent]
	public sealed class RouletteController : MonoBehaviour
	{
		private const float Tau = 2.0f * Mathf.PI;
		private const int PocketCount = 20;

		#region Interface
		/// <summary>
		/// Unity's object truth test makes this false once the form has been destroyed, not only
		/// when the field is null.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return MainUi;
			}
		}
		public float RocketAngle
		{
			get
			{
				return MainUi ? MainUi.RocketAngle : 0.0f;
			}
			private set
			{
				if (MainUi)
				{
					MainUi.RocketAngle = value;
				}
			}
		}
		public bool RocketIgnition
		{
			get
			{
				return MainUi ? MainUi.RocketIgnition : false;
			}
			private set
			{
				if (MainUi)
				{
					MainUi.RocketIgnition = value;
				}
			}
		}
		public void Display()
		{
			MainUi = Widget.Spawn<RouletteForm>();
				
			// Restoring the form reruns Display, which rebuilds it from the current model state.
			MainUi.RestoreAction = new RestoreAction(
				delegate()
				{
					Display();
					return true;
				}
			);
			
			MainUi.SetPrizes((List<RoulettePocketData>) RouletteModel.Prizes);

			MainUi.RocketAngle = ComputePocketPosition(RouletteModel.SpinInfo.PocketIndex);
			MainUi.SetPrizes(PrizeList);

			UpdateSpinButton();
			MainUi.AddSpinButtonHandler(OnSpin);
			MainUi.AddSuperPrizeInfoButtonHandler(DisplaySuperPrizeInfo);

			// Clearing MainUi on destruction lets IsActive and the null checks see that the form
			// is gone.
			MainUi.InjectDestructionHook(
				delegate()
				{
					MainUi = null;
				}
			);

			// A prize left unclaimed from an earlier spin is offered again when the form reopens,
			// unless the animation is still running.
			if ((RouletteModel.SpinInfo.Prize != null) && !IsSpinning)
			{
				DisplayClaimDialog();
			}
		}

		private void OnSpin()
		{
			if (forReal && GameData.hero.reals < RouletteModel.SpinRealsPrice)
			{
				MessageForm.BuyReals(
					Strings.GetErrorTag(eErrors.CHAR_POINTS_NOT_ENOUGH_REALS),
					delegate(bool Buy)
					{
						if (Buy)
						{
							// The spin is deferred to a restore action that checks the balance
							// again, so it runs only if the purchase brought reals up to the
							// price.
							MainUi.AddRestoreAction(
								delegate()
								{
									if (GameData.hero.reals >= RouletteModel.SpinRealsPrice)
									{
										RouletteModel.Spin(forReal: forReal);
									}
								}
							);
						}
					}
				);
			}
			else
			{
				RouletteModel.Spin(forReal: forReal);
			}
		}
		private void SpinToPocket(int PocketIndex)
		{
			// Stopping any running animation first means a new result restarts the spin from the
			// rocket's current angle.
			StopAllCoroutines();
			StartCoroutine(SpinRoutine(PocketIndex));
			
			Audio.SoundManager.PlaySoundCoroutine("roulette_sound", false, true);
		}

		private void DisplaySuperPrizeInfo()
		{
			Widget.Spawn<RouletteSuperPrizeForm>();
		}

		private void DisplayClaimDialog()
		{
			RewardData Prize = RouletteModel.SpinInfo.Prize;
			bool First = RouletteModel.SpinInfo.SpinCount == 1;

			RoulettePrizeForm.Show(
				Prize, First, RouletteModel.RetryPrice,
				delegate(bool Retry)
				{
					if (Retry)
					{
						if (!RouletteModel.SpinInfo.CanRetry)
						{
						}
						else if (GameData.hero.reals < RouletteModel.RetryPrice)
						{
							MessageForm.BuyReals(
								Strings.GetErrorTag(eErrors.CHAR_POINTS_NOT_ENOUGH_REALS),
								delegate(bool Buy)
								{
									// Declining the purchase reopens this dialog, so the player
									// can still claim or try again.
									if (!Buy)
									{
										DisplayClaimDialog();
									}
								}
							);
						}
						else
						{
							RouletteModel.Spin(isRetry: true);
						}
					}
					else if (RouletteModel.SpinInfo.CanClaim)
					{
						RouletteModel.ClaimPrize();

						Audio.SoundManager.PlaySoundCoroutine("click_plus");
						RewardEffectsForm.ShowRewardEffects().SetReward(Prize);
					}
				}
			);
		}
		#endregion

		#region Monobehavior
		private void Awake()
		{
			ChangeNotifier = new AbstractDataChangeNotifier();
		}

		private void OnEnable()
		{
			ChangeNotifier.addDataToListen(RouletteModel.SpinInfo, HandleStateChange);
			ChangeNotifier.addDataToListen(RouletteModel.Prizes, HandlePrizesChange, doIt: true);
		}
		private void OnDisable()
		{
			ChangeNotifier.clearAllData();
		}

		private void LateUpdate()
		{
			UpdateSpinButton();
		}
		#endregion

		#region Events
		private bool HandleStateChange(Logic.Event e)
		{
			RouletteSpinInfo Info = (RouletteSpinInfo) e.owner;
			
			if (MainUi)
			{
				// Only a state that carries a prize starts an animation; any other change just
				// refreshes the button.
				if (Info.Prize != null)
				{
					SpinToPocket(Info.PocketIndex);
				}

				UpdateSpinButton();
			}

			return false;
		}
		private bool HandlePrizesChange(Logic.Event e)
		{
			SharedValue<List<RoulettePocketData>> Prizes = (SharedValue<List<RoulettePocketData>>) e.owner;
			SetPrizes(Prizes.Value);

			return false;
		}
		#endregion

		#region Animation
		private IEnumerator SpinRoutine(int PocketIndex)
		{
			IsSpinning = true;
			UpdateSpinButton();

			// From is wrapped to 0..2π. For example, pocket 5 lies at 2π/20 × 5 ≈ 1.571 rad, so
			// with the default 8 rounds To ≈ 1.571 + 50.27 ≈ 51.84 rad. The travel is therefore
			// between seven and nine turns.
			float From = RepeatAngle(RocketAngle);
			float To = ComputePocketPosition(PocketIndex) + (Tau * SpinRounds);

			float Progress = 0.0f;

			while (Progress < 1.0f)
			{
				// Progress grows by deltaTime/SpinDuration, so the default 8 s spin takes about
				// 480 frames at 60 fps.
				Progress = Mathf.Clamp01(Progress + (Time.deltaTime / SpinDuration));

				float Position = Mathf.Clamp01(AngleEase.Evaluate(Progress));
				float Ignition = Mathf.Clamp01(IgnitionEase.Evaluate(Progress));
				
				RocketAngle = Mathf.Lerp(From, To, Position);
				// With the default IgnitionEase the value is 1 up to progress 0.8 and falls to 0
				// at 1, so ignition goes off only in the last fifth.
				RocketIgnition = Ignition > 0.5f;
				
				yield return null;
			}

			IsSpinning = false;
			
			if (MainUi)
			{
				DisplayClaimDialog();
			}
		}

        private void UpdateSpinButton()
        {
			// Coins pay while they cover SpinPrice; below that, the spin is priced in reals and
			// OnSpin checks the reals balance.
			forReal = GameData.hero.mechRewardCoins < RouletteModel.SpinPrice;

			if (MainUi)
			{
				MainUi.SetSpinPrice(
					forReal ? RouletteModel.SpinRealsPrice : RouletteModel.SpinPrice,
					forReal);
				MainUi.EnableSpinButton = RouletteModel.SpinInfo.CanSpin && !IsSpinning;
			}
        }

        private void SetPrizes(List<RoulettePocketData> Prizes)
		{
			// PrizeList is allocated lazily with room for all 20 pockets and is refilled in place;
			// a null argument leaves it empty.
			if (PrizeList == null)
			{
				PrizeList = new List<RoulettePocketData>(PocketCount);
			}
			
			if (PrizeList.Count > 0)
			{
				PrizeList.Clear();
			}

			if (Prizes != null)
			{
				PrizeList.AddRange(Prizes);
			}
			
			if (MainUi)
			{
				MainUi.SetPrizes(PrizeList);
			}
		}
		#endregion

		#region Utility
		private static float ComputePocketPosition(int Index)
		{
			// Each pocket spans 2π/20 ≈ 0.314 rad, and index 25 wraps to the same angle as index
			// 5, 1.571 rad.
			return RepeatAngle((Tau / PocketCount) * Index);
		}
		private static float RepeatAngle(float Angle)
		{
			return Mathf.Repeat(Angle, Tau);
		}
		#endregion

		#region Private
		[SerializeField]
		private AnimationCurve AngleEase = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
		[SerializeField]
		private AnimationCurve IgnitionEase = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(0.8f, 1.0f), new Keyframe(1.0f, 0.0f));

		[SerializeField]
		private float SpinRounds = 8.0f;
		[SerializeField]
		private float SpinDuration = 8.0f;

		private AbstractDataChangeNotifier ChangeNotifier;

		private List<RoulettePocketData> PrizeList;
		
		private RouletteForm MainUi;

		private bool IsSpinning = false;
		
		private bool forReal = false;
		#endregion
	}
}
