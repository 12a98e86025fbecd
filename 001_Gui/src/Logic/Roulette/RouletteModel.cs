using System;
using System.Collections.Generic;

using static GameCore;
using Logic.ProtocolModels;

namespace Logic.Roulette
{
	/// <summary>
	/// Roulette model that updates from server
	/// </summary>
	public static class RouletteModel
	{
		#region Properties
		/// <summary>
		/// Minimum available Hero level(Roulette feature unlock level)
		/// </summary>
		public static int MinHeroLevel { get; private set; }

		/// <summary>
		/// Purchase of spins with game currency
		/// </summary>
		public static int SpinPrice { get; private set; }

		/// <summary>
		/// Purchase of spin with a cost in real currency
		/// </summary>
		public static int SpinRealsPrice { get; private set; }

		/// <summary>
		/// Price of the second attempt
		/// </summary>
		public static int RetryPrice { get; private set; }

		/// <summary>
		/// List of rewards
		/// </summary>
		public static SharedValue<List<RoulettePocketData>> Prizes { get; private set; }

		/// <summary>
		/// Current roulette state
		/// </summary>
		public static RouletteSpinInfo SpinInfo { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Prizes and SpinInfo exist from first use, so readers never see null before the first
		/// info response arrives.
		/// </summary>
		static RouletteModel()
		{
			Prizes = new SharedValue<List<RoulettePocketData>>();
			SpinInfo = new RouletteSpinInfo();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Initialize roulette model
		/// </summary>
		public static void Initialize()
		{
			NetworkClient.SendQuery("mrlt.info", null);
		}

		/// <summary>
		/// Spin roulette
		/// </summary>
		/// <param name="isRetry">Is this a repeated shooting</param>
		public static void Spin(bool isRetry = false, bool forReal = false)
		{
			// SpinCount 0 allows only a first spin, 1 allows only a retry; any higher count blocks
			// both.
			int SpinCount = SpinInfo.SpinCount;

			if (!isRetry && SpinCount != 0)
			{
				Log.e("Cannot spin - Roulette already spinned");
				return;
			}
			else if (isRetry && SpinCount != 1)
			{
				if (SpinCount == 0)
				{
					Log.e("Cannot retry - Roulette was not spinned");
				}
				else
				{
					Log.e("Cannot retry - Cannot retry again");
				}
				return;
			}

			var Param = new RouletteSpinRequestProtocolModel();

			Param.retry				= isRetry;
			Param.forReals			= forReal;

			// Only a request is sent here; SpinInfo changes only when the spin response reaches
			// HandleSpinSuccess.
			NetworkClient.SendQuery("mrlt.spin", Param);
		}

		/// <summary>
		/// Recalim prize
		/// </summary>
		public static void ClaimPrize()
		{
			// These checks read local SpinInfo, which can be stale until the server answers.
			if (SpinInfo.SpinCount < 1)
			{
				Log.e("Cannot claim prize - Roulette must be spinned first");
			}
			else if (SpinInfo.Prize == null)
			{
				Log.e("Cannot claim prize - Prize missing");
			}
			else
			{
				// Claim and info are sent back to back without waiting for the claim reply, so the
				// refreshed state depends on the server handling them in order.
				NetworkClient.SendQuery("mrlt.claim", null);

				// Reinitialize roulette after claim
				Initialize();
			}
		}

		/// <summary>
		/// Create new roulette network handler
		/// </summary>
		public static AbstractHandler CreateNetworkHandler(Network.NetworkClient Cleint)
		{
			return new RouletteHandler(Cleint);
		}

		/// <summary>
		/// Find the pocket index by id in the dictionary of prizes
		/// </summary>
		/// <returns>Index of the pocket</returns>
		/// <param name="Pockets">List of pockets with prizes</param>
		/// <param name="Id">Pocket ID for search</param>
		public static int FindPocketIndex(List<RoulettePocketData> Pockets, int Id)
		{
			var PocketIndex = 0;

			// Search by index of pocket id
			if (Pockets != null)
			{
				for (int Index = 0, Count = Pockets.Count; Index < Count; ++Index)
				{
					var Pocket = Pockets[Index];
					if (Pocket.id == Id)
					{
						PocketIndex = Pocket.pos;
						break;
					}
				}
			}

			return PocketIndex;
		}
		#endregion

		#region Private Classes
		/// <summary>
		/// Class of network hendler processing Roulette network commands
		/// </summary>
		private sealed class RouletteHandler : AbstractHandler
		{
			/// <summary>
			/// Class constructor
			/// </summary>
			/// <param name="NetworkClient">Server connection</param>
			public RouletteHandler(Network.NetworkClient NetworkClient)
				: base(NetworkClient)
			{
				// Network events handlers
				_registerHandler("info", new handlerDelegate(HandleInfoSuccess));
				// The failure handlers do nothing, so a failed request leaves the model unchanged.
				_registerFailHandler("info", new failHandlerDelegate(HandleInfoFailure));

				_registerHandler("spin", new handlerDelegate(HandleSpinSuccess));
				_registerFailHandler("spin", new failHandlerDelegate(HandleSpinFailure));

				_registerHandler("claim", new handlerDelegate(HandleClaimSuccess));
				_registerFailHandler("claim", new failHandlerDelegate(HandleClaimFailure));
			}

			/// <summary>
			/// Processing of information about a Roulette state
			/// </summary>
			/// <param name="Response">Response with information about the state and Roulette winner prize</param>
			private void HandleInfoSuccess(NetworkEventResponse Response)
			{
				var Model = Response.GetModel<RouletteInfoResponseProtocolModel>();
				if (Model != null)
				{
					// Update master params
					UpdateParams(Model);
					// Prizes must be updated before UpdateSpinInfo, since the pocket index is
					// looked up in the new prize list.
					UpdatePrizes(Model.pockets);

					// Update roulette info
					UpdateSpinInfo(Model.roulette);
				}
			}

			/// <summary>
			/// Handle roulette info failur request
			/// </summary>
			/// <param name="Response">Response</param>
			/// <param name="Message">Message</param>
			/// <param name="Error">Error code</param>
			private void HandleInfoFailure(NetworkEventResponse Response, string Message, eErrors Error)
			{
			}

			/// <summary>
			/// Handle spin request
			/// </summary>
			/// <param name="Response">Response</param>
			private void HandleSpinSuccess(NetworkEventResponse Response)
			{
				var Model = Response.GetModel<RouletteSpinResponseProtocolModel>();
				if (Model != null)
				{
					// Update roulette spin state
					UpdateSpinInfo(Model.roulette);
				}
			}

			/// <summary>
			/// Handle roulette spin failur request
			/// </summary>
			/// <param name="Response">Response</param>
			/// <param name="Message">Message</param>
			/// <param name="Error">Error code</param>
			private void HandleSpinFailure(NetworkEventResponse Response, string Message, eErrors Error)
			{
			}

			/// <summary>
			/// Handle claim request successful response
			/// </summary>
			/// <param name="Response">Response</param>
			private void HandleClaimSuccess(NetworkEventResponse Response)
			{
			}

			/// <summary>
			/// Handle roulette claim failur request
			/// </summary>
			/// <param name="Response">Response</param>
			/// <param name="Message">Message</param>
			/// <param name="Error">Error code</param>
			private void HandleClaimFailure(NetworkEventResponse Response, string Message, eErrors Error)
			{
			}

			/// <summary>
			/// Update parametrs on master side
			/// </summary>
			/// <param name="RouletteInfo">Parameters</param>
			private static void UpdateParams(RouletteInfoResponseProtocolModel RouletteInfo)
			{
				RouletteModel.MinHeroLevel			= RouletteInfo.minHeroLevel;
				RouletteModel.SpinPrice				= RouletteInfo.spinPrice;
				RouletteModel.SpinRealsPrice		= RouletteInfo.spinRealsPrice;
				RouletteModel.RetryPrice			= RouletteInfo.retryPrice;
			}

			/// <summary>
			/// Update saved spin info
			/// </summary>
			/// <param name="RouletteInfo">New Roulette state</param>
			private static void UpdateSpinInfo(HeroRouletteProtocolModel RouletteInfo)
			{
				// Prizes is passed where a List is expected, which relies on SharedValue supplying
				// a conversion to its held list.
				var PocketIndex = RouletteModel.FindPocketIndex(RouletteModel.Prizes, RouletteInfo.pocketId);
				if (RouletteModel.SpinInfo.PocketIndex != PocketIndex)
				{
					RouletteModel.SpinInfo.PocketIndex = PocketIndex;
				}

				var SpinCount = RouletteInfo.spinCount;
				if (RouletteModel.SpinInfo.SpinCount != SpinCount)
				{
					RouletteModel.SpinInfo.SpinCount = SpinCount;
				}

				var MayBePrize = new RewardData();
				// A reward that fails to parse becomes null, which clears CanClaim.
				if (!MayBePrize.parse(RouletteInfo.reward, false))
				{
					MayBePrize = null;
				}
				// A fresh RewardData never equals the stored one by reference, so a parsed prize
				// is always reassigned.
				if (RouletteModel.SpinInfo.Prize != MayBePrize)
				{
					RouletteModel.SpinInfo.Prize = MayBePrize;
				}

				// Listeners are notified on every update, even when nothing changed.
				RouletteModel.SpinInfo.notify();
			}

			/// <summary>
			/// Update pockets with prizes
			/// </summary>
			/// <param name="PocketInfo">Rewards info</param>
			private static void UpdatePrizes(List<RoulettePocketProtocolModel> PocketInfo)
			{
				// Pockets that fail to parse are skipped, so the list can be shorter than the
				// response; the whole list is replaced in one Set.
				var NewPockets = new List<RoulettePocketData>(PocketInfo.Count);
				foreach (var Pocket in PocketInfo)
				{
					var NewReward = new RoulettePocketData();
					if (NewReward.parse(Pocket))
					{
						NewPockets.Add(NewReward);
					}
				}
				RouletteModel.Prizes.Set(NewPockets);
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Roulette state
	/// </summary>
	public sealed class RouletteSpinInfo : AbstractData
	{
		#region Properties
		/// <summary>
		/// Can spin first time
		/// </summary>
		public bool CanSpin
		{
			// Mirrors the gating in RouletteModel.Spin: 0 means a first spin is open.
			get { return SpinCount == 0; }
		}

		/// <summary>
		/// Can spin second time
		/// </summary>
		public bool CanRetry
		{
			get { return SpinCount == 1; }
		}

		/// <summary>
		/// Can claim prize
		/// </summary>
		public bool CanClaim
		{
			get { return Prize != null; }
		}

		/// <summary>
		/// Current pocket index
		/// </summary>
		public int PocketIndex;

		/// <summary>
		/// Sum of front chroupuz spin and retry
		/// </summary>
		public int SpinCount;

		/// <summary>
		/// Winning reward converted from network response
		/// </summary>
		public RewardData Prize;
		#endregion
	}
}
