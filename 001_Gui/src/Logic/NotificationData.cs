/*
 * Turns server-time ticks and hero changes into client notifications and keeps local restore
 * timers running between server updates. The constructor subscribes to the server-time event and
 * to change events on the hero, stem cells and roulette spin info, and clear must be called to
 * remove those subscriptions. On each tick, _OnServerTime advances the energy, fight, day and
 * money timers, sends server queries when deadlines pass, and runs the check helpers. Hero changes
 * run updateHeroInfo, which re-evaluates resource thresholds. Each check either raises a
 * notification through sendNotification or withdraws one through clearNotification.
 */
namespace Logic
{
using System;

using Logic.Group;
using Logic.Roulette;
using Logic.ProtocolModels;

using static GameCore;

using Gui;

public class NotificationData : AbstractData
{
	public const string GIFT = "gift";
	public const string PANDORA = "pandora";
	public const string MAIL = "mail";
	public const string TICKET = "ticket";
	public const string TRAINING = "training";
	public const string VIP_EXPIRING = "time";
	public const string ATTACKED_WIN = "attacked_win";
	public const string ATTACKED_LOSE = "attacked_lose";
	public const string LEVEL_UP = "lvlup";
	public const string MUSBOX = "musbox";
	public const string ROULETTE = "roulette";
	public const string WAR = "war";
	public const string GROUP_WAR = "group_war";
	public const string GROUP_MESSAGE = "group_message";
	public const string GROUP_CLUBS = "group_clubs";
	public const string GROUP_CLUBS_EXPIRING = "time_club";
	public const string GROUP_CLUBS_PREMIUM = "group_clubs_premium";
	public const string GROUP_FLAG = "group_flag";
	public const string GENETIC = "cell";
	public const string GENETIC_FULL = "cellFull";
	public const string GENETIC_COLLECT = "cellCollect";
	public const string DAYLYXP = "daylyxp";
	public const int DRACULA_TIME = 60;
	public const int GRAVEYARD_TIME = 5;
	public const int DRACULA_ENERGY_COST = 1;
	public const string DRACULA_NAME = "dracula";
	public const int MAX_EVENT_COINS = 5;
	public const int MAX_HERO_EXP_PER_DAY = 360;

	public bool draculaInProgress;

	/// <summary>
	/// currentTime and restoreNextDayTime are in milliseconds and are compared with each other,
	/// while the other restore times and periods are compared against whole seconds.
	/// </summary>
	[PropertyBinder("tm")]
	public long currentTime;
	[PropertyBinder("rdt")]
	public long restoreNextDayTime;
	[PropertyBinder("rmt")]
	public int restoreMoneyTime;
	[PropertyBinder("rmp")]
	public int restoreMoneyPeriod;
	[PropertyBinder("rmv")]
	public int restoreMoneyValue;
	[PropertyBinder("ret")]
	public int restoreEnergyTime;
	[PropertyBinder("rep")]
	public int restoreEnergyPeriod;
	[PropertyBinder("rft")]
	public int restoreFightsTime;
	[PropertyBinder("rfp")]
	public int restoreFightsPeriod;
	[PropertyBinder("coinsfs")]
	public int warCoinsForSale;
	[PropertyBinder("cfstm")]
	public int warCoinsForSaleTime;

	public bool fightDiscountActive;

	private int level;
	private bool freeTicket;
	private bool groupClubReady;
	private bool warAttackReady;
	private bool promoStatusUpdate;
	/// <summary>
	/// Holds the pending "update.lup" query; while it is non-null, checkLevelUp sends no second
	/// request.
	/// </summary>
	private ClientMsg levelup;

	public long draculaTime;
	public long specialOfferRubies;
	public long specialOfferVip;
	public string specialOfferRubiesPlan;
	public int musboxGameTime;

	private int money;
	private int atoms;
	private int cells;

	/// <summary>
	/// Only ever set to true here, so "gclub.list" is requested at most once when the hero has no
	/// club and the cooldown list is empty.
	/// </summary>
	private bool clubRequested = false;

	private bool collectionFound = false;
	private bool allStemCellJarsFilled = false;
	private CollectionData collectionFoundData;

	/// <summary>
	/// Subscribes to events before updateHeroInfo seeds the cached money, cells and ticket state;
	/// every subscription made here is removed in clear.
	/// </summary>
	public NotificationData()
	{
		LogicSession.serverTimeEvent += _OnServerTime;

		GameData.hero.addEventListener(GameEvent.ENTITY_CHANGED, onHeroChanged);

		GameData.stemCellsData.addEventListener(GameEvent.ENTITY_CHANGED, onStemCellsChanged);

		RouletteModel.SpinInfo.addEventListener(GameEvent.ENTITY_CHANGED, onRouletteChanged);

		updateHeroInfo();
	}

	internal void clear()
	{
		LogicSession.serverTimeEvent -= _OnServerTime;
		GameData.hero.removeEventListener(GameEvent.ENTITY_CHANGED, onHeroChanged);
		GameData.stemCellsData.removeEventListener(GameEvent.ENTITY_CHANGED, onStemCellsChanged);
		RouletteModel.SpinInfo.removeEventListener(GameEvent.ENTITY_CHANGED, onRouletteChanged);

		this.clearHandlers();
	}

	public void resetTimers()
	{
		restoreEnergyTime = 0;
		restoreFightsTime = 0;
	}

	/// <summary>
	/// Runs once per server-time event and does nothing while disconnected, so timers only advance
	/// while connected.
	/// </summary>
	private void _OnServerTime(DateTime time)
	{
		if (!NetworkClient.isConnected)
			return;

		currentTime = GameCore.LogicSession.serverTimeL;

		HeroData hero = GameData.hero; // hack for performance
		GroupData group = GameData.heroGroup;
		// Converts milliseconds to seconds, e.g. 123456789 ms gives now = 123456; most timers
		// below compare against this value.
		int now = (int)(currentTime / 1000L);
		bool changed = false;
		bool headerChanged = false;

		// энергия
		if (hero.energy < hero.max_enrg && restoreEnergyTime != 0 && restoreEnergyTime + restoreEnergyPeriod <= now)
		{
			// Advances by exactly one period rather than jumping to now, so missed periods are
			// caught up one per tick: with time 1000, period 300 and now 1700, the next two ticks
			// each add one energy. A value of 0 means the timer is stopped.
			restoreEnergyTime += restoreEnergyPeriod;
			++hero.energy;
			if (hero.energy >= hero.max_enrg)
				restoreEnergyTime = 0;
			// With energy buffs active, the header is re-fetched from the server instead of
			// trusting the local increment.
			if (hero.hasEnergyBuffs())
				headerChanged = true;
			else
				changed = true;
		}

		// рубин за ивент
		PromoEventCurrency event_coin = GameData.eventCurrency;
		if (event_coin.isInited() && event_coin.nextReady(now))
		{
			event_coin.incCoin();
			event_coin.notify();
		}

		// восстановление одного поединка
		if (hero.canRestoreFights() && restoreFightsTime != 0 && restoreFightsPeriod != 0 && restoreFightsTime + restoreFightsPeriod <= now)
		{
			// Same one-period catch-up as energy; the fight timer stops once the hero can restore
			// no more fights.
			restoreFightsTime += restoreFightsPeriod;
			++hero.fights;
			hero.fft = 0;
			changed = true;
			if (!hero.canRestoreFights())
				restoreFightsTime = 0;
			if (hero.hasFightsBuffs())
				headerChanged = true;
			else
				changed = true;
		}

		// новый день для героя
		if (restoreNextDayTime != 0 && currentTime >= restoreNextDayTime)
		{
			// Adds 86,400,000 ms, which is one day in milliseconds, keeping the same time of day
			// for the next rollover.
			restoreNextDayTime += 24L * 60L * 60L * 1000L; // seconds + minutes + hours + milliseconds
			onNewDayStarted(hero);
			changed = true;
		}

		// проверка статуса вип аккаунта
		if (hero.acc && !hero.hasVipAccount())
		{
			headerChanged = true; // vip expired
			NetworkClient.SendQuery("update.money", null, false, 15d);
		}
		// бесплатный поединок
		if (!hero.ff && hero.fft != 0 && hero.fft <= now)
		{
			hero.fft = 0;
			changed = true;
			NetworkClient.SendQuery("get.ff", null);
		}

		// проверка на бесплатный билет для рулетки
		if (!GameData.hasFreeTicket && hero.lvl >= 4 && hero.cts <= 0 && hero.trtm != 0 && hero.trtm <= now)
		{
			hero.trtm = 0;
			NetworkClient.SendQuery("get.ticket", null, false, 15d);
		}

		// promo status info
		if (GameData.checkEventsNeedToUpdate(currentTime) && !promoStatusUpdate)
		{
			// promoStatusUpdate blocks repeat requests until onPromoStatus receives the response
			// and clears it.
			var query = NetworkClient.SendQuery("promo.status", null);
			promoStatusUpdate = true;
			if (query != null)
			{
				query.addEventListener(onPromoStatus);
				if (GameData.clubCooldowns != null) {
					GameData.clubCooldowns.dispatchEvent(new Event(GameEvent.ENTITY_INITED));
					NetworkClient.SendQuery("gclub.list", null);
				}
				NetworkClient.SendQuery("aquest.list", null, true, 15d);
			}
		}

		if (GameData.PromoEventList.Value != null)
		{
			foreach (PromoEventData pEvent in GameData.PromoEventList.Value)
			{
				if (pEvent != null && pEvent.promoMiniEvent != null)
				{
					// etm is compared with currentTime in milliseconds; a status request is sent
					// for each mini event whose end time has passed.
					if (pEvent.promoMiniEvent.etm <= currentTime)
					{
						PromoEventMiniStatusRequestProtocolModel model =
							new PromoEventMiniStatusRequestProtocolModel()
						{
							eventName = pEvent.label
						};

						NetworkClient.SendQuery("promo.mini", model);
					}
				}
			}
		}

		if (warCoinsForSaleTime > 0 && GameCore.LogicSession.serverTimeL < warCoinsForSale * 1000L && GameData.hero.grId == 0)
		{
			warCoinsForSaleTime = 0;
			warCoinsForSale = 0;
		}

		int endDate = GameData.nextTextQuestTime;
		// A zero deadline or a zero now means no quest refresh is due.
		if ((endDate != 0) && (now != 0) && (now >= endDate))
		{
			NetworkClient.SendQuery("tquest.list", null, true, 15d);
		}
		endDate = GameData.nextQuestTime;

		if ((endDate != 0) && (now != 0) && (now >= endDate))
		{
			NetworkClient.SendQuery("bquest.list", null, true, 15d);
		}

		checkAccountTime(hero, now);
		checkMinigameTime(hero, now);
		checkGroupClubs(hero, now);
		checkTaskQuests(now);
		checkWarAttackTimer(hero, currentTime);
		checkWarCanStartTimer(hero, currentTime);
		checkFightDiscount(now);

		// Collects changes from the steps above into a single hero notify and a single header
		// request per tick.
		if (changed)
			hero.notify();
		if (headerChanged)
			NetworkClient.SendQuery("get.header", null);

		// The money timer uses the same one-period catch-up, but the new value is fetched from the
		// server instead of being computed here.
		if (restoreMoneyTime != 0 && restoreMoneyPeriod != 0 && restoreMoneyTime + restoreMoneyPeriod <= now)
		{
			restoreMoneyTime += restoreMoneyPeriod;
			NetworkClient.SendQuery("update.money", null);
		}

		// Stem cells are polled only while no GeneticsForm is open.
		if (!Form.IsAny((form) => form is GeneticsForm))
		{
			StemCellsHandler.requestStemCells(hero, now, false);
		}

		if (group.isInited() && group.isFlagRegionFinished(currentTime))
		{
			group.resetMembersRequestTime();
			group.resetRegionFlag();
			GameData.heroGroup.notify();
		}

		checkLevelUp(hero);

		checkCollectionFound();

		checkPandoraCharges(hero, now);

		notify();
	}

	/// <summary>
	/// Adds at most one charge per Pandora box per tick. For example, with tc 2, mx 3 and ntm 500
	/// at now 600, tc becomes 3 and ntm is set to -1. If tc stays below mx, ntm moves forward by
	/// rtm instead.
	/// </summary>
	private void checkPandoraCharges(HeroData hero, int now)
	{
		if (hero == null || hero.items == null || hero.items.Count == 0)
		{
			return;
		}

		foreach (var item in hero.items)
		{
			if (item != null && item.isPandora())
			{
				var box = item as PandoraBox;
				if (box == null)
				{
					continue;
				}

				if (box.tc < box.mx && box.ntm <= now)
				{
					++box.tc;
					if (box.tc == box.mx)
					{
						box.ntm = -1;
					}
					else
					{
						box.ntm += box.rtm;
					}
					box.notify();
				}
			}
		}
	}

	/// <summary>
	/// buff.tm is in seconds and tm is in milliseconds; a buff expires one second after its time,
	/// e.g. buff.tm 100 expires at tm 101000. Expired buffs are zeroed and fetched again with one
	/// query.
	/// </summary>
	public static void checkBuffs(HeroData hero, long tm)
	{
		if (hero != null && hero.buffs != null && hero.buffs.Count > 0)
		{
			bool changed = false;
			foreach (Buff buff in hero.buffs)
				if (buff.tm != 0 && (buff.tm + 1) * 1000L <= tm)
				{
					buff.tm = 0;
					changed = true;
				}
			if (changed)
				NetworkClient.SendQuery("get.buffs", null);
		}
	}

	private void onNewDayStarted(HeroData hero)
	{
		// Resets the daily experience allowance to 360 and the ticket price to 1 for the new day.
		hero.dexp = NotificationData.MAX_HERO_EXP_PER_DAY;
		GameData.ticketPrice = 1;
		// обновляем список друзей
		NetworkClient.SendQuery("update.flist", null, true);
		// обновляем аквест квест про ГВ
		NetworkClient.SendQuery("aquest.list", null, true, 15d);
	}

	private bool onPromoStatus(Event evt)
	{
		promoStatusUpdate = false;
		return true;
	}

	private void checkLevelUp(HeroData data)
	{
		// Requests a level-up once experience reaches the next-level threshold, below the maximum
		// level, with no request already pending.
		if (data.exp != 0 && data.exp >= data.expNext && data.lvl < HeroData.MAX_LEVEL && levelup == null)
		{
			levelup = NetworkClient.SendQuery("update.lup", null, true);
			if (levelup != null)
			{
				levelup.addEventListener(onLevelUpResponse);
			}
		}
	}

	private bool onLevelUpResponse(Event evt)
	{
		// The pending query is cleared only when the response belongs to it, so a stale event
		// cannot unblock a newer request.
		if (evt.owner == levelup) // сброс хэндлера
		{
			levelup = null;
		}
		return true;
	}

	/// <summary>
	/// Removes quests whose expiry or end time has passed and refreshes the list once if any were
	/// removed.
	/// </summary>
	private void checkTaskQuests(int now)
	{
		bool needRequest = false;
		int i = 0;
		while (i < GameData.taskQuestList.value.Count)
		{
			var quest = GameData.taskQuestList.value[i];
			if (quest != null)
			{
				bool remove = false;
				if (quest.expiredTime > 0 && quest.expiredTime - now < 0)
				{
					remove = true;
				}
				else if (quest.endTime > 0 && quest.endTime - now < 0)
				{
					remove = true;
				}
				if (remove && GameData.removeTaskQuest(quest.qid))
				{
					needRequest = true;
					// i is not incremented after a successful removal, so the same index is
					// examined again.
					continue;
				}
			}
			++i;
		}
		if (needRequest)
		{
			NetworkClient.SendQuery("aquest.list", null, true, 15d);
		}
	}

	/// <summary>
	/// Edge-triggered: the hero is notified only when the discount switches on or off, not on every
	/// tick.
	/// </summary>
	private void checkFightDiscount(int nowInSeconds)
	{
		bool isActive = GameData.hero.wwtm > nowInSeconds;
		if (isActive)
		{
			if (!fightDiscountActive)
			{
				fightDiscountActive = true;
				GameData.hero.notify();
			}
		}
		else
		{
			if (fightDiscountActive)
			{
				fightDiscountActive = false;
				GameData.hero.notify();
			}
		}
	}

	private void checkMinigameTime(HeroData hero, int nowInSeconds)
	{
		// Fires on every tick while the level is reached, the game time has passed and no music
		// box game is running.
		if (hero.lvl >= HeroData.MINIGAME_REQUIRED_LEVEL && musboxGameTime <= nowInSeconds && !MusBoxForm.IsGameInProcess)
			sendNotification(MUSBOX);
	}

	private void checkAccountTime(HeroData hero, int nowInSeconds)
	{
		if (hero.acc)
		{
			// A negative difference, meaning VIP has already expired, also satisfies the one-day
			// (86,400 s) threshold.
			long diff = hero.acu - nowInSeconds;
			if (diff <= 24L * 60L * 60L)
				sendNotification(VIP_EXPIRING);
		}
	}

	/// <summary>
	/// With a club, GROUP_CLUBS is raised once after its cooldown passes, and groupClubReady
	/// re-arms it. Without a club, the first matching cooldown in the list decides the
	/// notification.
	/// </summary>
	private void checkGroupClubs(HeroData hero, int nowInSeconds)
	{
		if (hero.clubId > 0)
		{
			if (nowInSeconds > hero.clubtm)
			{
				if (!groupClubReady && GameData.clubCooldowns.checkClub(hero.clubId))
				{
					groupClubReady = true;
					sendNotification(GROUP_CLUBS);
				}
			}
			else
			{
				groupClubReady = false;
			}
		}
		else
		{
			groupClubReady = false;
			if (!GameData.clubCooldowns.isEmpty())
			{
				foreach (ClubCooldown cd in GameData.clubCooldowns.list)
				{
					GroupClubProto proto = cd.proto();
					// A non-promo, limited club whose cooldown ends within the next 24 hours.
					if (proto != null && !proto.promo && !proto.unlimited && cd.tm > nowInSeconds && cd.tm - nowInSeconds < (3600 * 24)) // 24 hours
					{
						sendNotification(GROUP_CLUBS_EXPIRING);
						break;
					}
					// A promo club whose cooldown has passed and whose six costs the hero can all
					// cover.
					if (proto != null && proto.promo && cd.tm < nowInSeconds && hero.money >= cd.money && hero.stars >= cd.stars
							&& hero.reals >= cd.reals && hero.ads1 >= cd.ads1 && hero.ads2 >= cd.ads2 && hero.ads3 >= cd.ads3)
					{
						sendNotification(GROUP_CLUBS_PREMIUM);
						break;
					}
				}
			}
			else if (!clubRequested)
			{
				clubRequested = true;
				NetworkClient.SendQuery("gclub.list", null);
			}
		}
	}

	private void checkWarAttackTimer(HeroData hero, long tm)
	{
		WarInfoData w = GameData.heroGroup.warInfo;
		GroupWarMemberData m = w != null ? w.getMemeber(hero.id) : null;
		// Attack readiness requires war status 3 and a passed member attack time in milliseconds.
		// The notification fires once until the condition lapses, and only while the war form
		// exists.
		if (w != null && m != null && m.atm > 0 && tm > m.atm && w.status == 3)
		{
			if (!warAttackReady && WarForm.Get() != null)
			{
				warAttackReady = true;
				sendNotification(WAR);
			}
		}
		else
		{
			warAttackReady = false;
		}
	}

	private void checkWarCanStartTimer(HeroData hero, long tm)
	{
		var group = GameData.heroGroup;
		if (group.policy.groupWar || group.isLeader())
		{
			// Status 5 or 1, no immunity and at least five members; this repeats on every tick
			// while all of it holds.
			if (group.warStatus == 5 || group.warStatus == 1)
			{
				if (!group.immunityActive && group.members != null && group.members.Count >= 5)
					sendNotification(GROUP_WAR);
			}
		}
	}

	private void checkMoney(HeroData hero)
	{
		// The money cache is updated only once a non-zero cost is known, so the training check
		// runs again only when the money value changes.
		if (money != hero.money && GameData.isPointsDataInited())
		{
			PointsData data = GameData.getPointsData(PointsData.PointsType.TYPE_MONEY);
			if (data.cost != 0)
			{
				money = hero.money;
				if (hero.money >= data.cost)
				{
					sendNotification(TRAINING);
				}
				else
				{
					clearNotification(TRAINING);
				}
			}
		}
	}

	private void checkGenetic(HeroData hero)
	{
		if (cells != hero.cells && hero.cells != 0 && GameData.isPointsDataInited())
		{
			// генетика
			PointsData data = GameData.getPointsData(PointsData.PointsType.TYPE_GENOME);
			if (data != null && data.cost != 0)
			{
				cells = hero.cells;
				// The cost must be strictly below the cell count; unlike TRAINING, this
				// notification is never cleared here.
				if (data.cost < hero.cells)
				{
					sendNotification(GENETIC);
				}
			}
		}
	}

	private void _CheckDaylyXp(HeroData hero)
	{
		if (hero.dexp == 0)
		{
			sendNotification(DAYLYXP);
		}
		else
		{
			clearNotification(DAYLYXP);
		}
	}

	private void checkRoulette(HeroData hero)
	{
		// рулетка
		if (hero.lvl >= RouletteModel.MinHeroLevel &&
			RouletteModel.SpinPrice > 0 && hero.mechRewardCoins >= RouletteModel.SpinPrice)
		{
			sendNotification(ROULETTE);
		}
	}

	private bool onHeroChanged(Event evt)
	{
		updateHeroInfo();
		return false;
	}

	private bool onStemCellsChanged(Event evt)
	{
		// GENETIC_COLLECT is raised on every stem-cell change while more than one jar prototype
		// exists.
		bool full = GameData.stemCellsData.jarsProtoList.Count > 1;
		if (full)
		{
			sendNotification(GENETIC_COLLECT);
		}
		var serverTimeMilis = (double)GameCore.LogicSession.serverTimeU;
		var haveAllJars = GameData.stemCellsData.jarsProtoList.Count == GameData.stemCellsData.sc;
		// ft is in seconds and serverTimeU is treated as milliseconds. GENETIC_FULL fires only
		// when the state turns true, because allStemCellJarsFilled records the last state.
		bool needNotify = haveAllJars && GameData.stemCellsData.ft * 1000d < serverTimeMilis;
		if (needNotify != allStemCellJarsFilled)
		{
			allStemCellJarsFilled = needNotify;
			if (allStemCellJarsFilled)
			{
				sendNotification(GENETIC_FULL);
			}
		}
		return false;
	}

	private bool onRouletteChanged(Event evt)
	{
		checkRoulette(GameData.hero);
		return false;
	}

	private void updateHeroInfo()
	{
		HeroData hero = GameData.hero; // hack for performance
		// TICKET is raised only when the free ticket changes from absent to present.
		if (freeTicket != GameData.hasFreeTicket)
		{
			freeTicket = GameData.hasFreeTicket;
			if (freeTicket)
				sendNotification(TICKET);
		}

		if (hero.lvl > 2 && GameData.hero.ups > 0)
		{
			sendNotification(LEVEL_UP);
		}

		if (GameData.configData.cars)
		{
			if (atoms != hero.atoms)
			{
				atoms = hero.atoms;
			}
		}

		checkMoney(hero);

		checkGenetic(hero);

		checkRoulette(hero);

		_CheckDaylyXp(hero);
	}

	public void updatePointsData()
	{
		HeroData hero = GameData.hero; // hack for performance

		checkMoney(hero);

		checkGenetic(hero);

		_CheckDaylyXp(hero);
	}

	public void sendNotification(string notificationType)
	{
		sendNotification(notificationType, null);
	}

	public void sendNotification(string notificationType, object data)
	{
		// The dispatch is wrapped in GameData.storedHeroData.waitingCall and is not raised
		// directly; clearNotification dispatches immediately.
		GameData.storedHeroData.waitingCall(() =>
			{
				this.dispatchEvent(new NotificationEvent(GameEvent.ENTITY_SELECTED, notificationType, data));
			});
	}

	public void clearNotification(string notificationType)
	{
		this.dispatchEvent(new NotificationEvent(GameEvent.ENTITY_DESELECT, notificationType));
	}

	public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
	{
		bool changed = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
		// After a parse that changed fields, the session clock is set to the server's tm value.
		if (changed)
			GameCore.LogicSession.setServerTime(currentTime);

		return changed;
	}

	public bool buyWarcoinsActive()
	{
		// Active only while the war-coin sale end time, in seconds scaled to milliseconds, is
		// still ahead and the hero is in a group.
		return
			warCoinsForSale > 0 &&
			GameCore.LogicSession.serverTimeL < warCoinsForSaleTime * 1000d &&
			GameData.hero.grId > 0;
	}

	private void checkCollectionFound()
	{
		// The flag set by showCollectionFound lasts at most until the next tick;
		// collectionFoundData is kept.
		if (collectionFound)
		{
			collectionFound = false;
		}
	}

	public void showCollectionFound(CollectionData collectionData)
	{
		collectionFound = true;
		collectionFoundData = collectionData;
	}
}

}
