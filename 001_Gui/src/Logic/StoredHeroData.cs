/*
 * Keeps a snapshot of a hero's counters so that later changes can be reported as differences.
 * setHeroData binds one HeroData and listens for its attribute updates. The first update after
 * that hero is initialized copies its values, and every update calls notify. getChanges returns
 * deltas for the requested categories and then moves the snapshot forward. The change_flags mask
 * decides which categories may report and when handlers queued through waitingCall run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logic;
using Common;
using Gui;
using static Logic.GameEnum;
using static GameCore;
using static Logic.GameRender;



namespace Logic
{
	public class StoredHeroData : AbstractData
	{
		public const int CHNG_MONEY = 1;
		public const int MONEY_DATA_FLAG = CHNG_MONEY;

		/// <summary>
		/// Events of the stored data: UpdateEvent is its change notification.
		/// </summary>
		public enum Events
		{
			UpdateEvent = (int)GameEvent.EVENT_CHANGED
		}
		public const int CHNG_STARS = 2;
		public const int CHNG_FIGHTS = 4;
		public const int CHNG_ENERGY = 8;
		public const int CHNG_LEVEL = 16;
		public const int CHNG_EXP = 32;
		public const int CHNG_REAL = 64;
		public const int CHNG_BODY = 128;
		public const int CHNG_TICKETS = 256;
		public const int CHNG_DIFFERENT = 512;
		/// <summary>
		/// Covers every flag defined above, so the default mask lets all categories through.
		/// </summary>
		public const int CHNG_ALL = 16777215;

		private HeroData hero;
		public HeroBase heroActual = new HeroBase();
		/// <summary>
		/// Mask of the categories currently allowed to report, read by checkFlag.
		/// </summary>
		private int change_flags = CHNG_ALL;
		public int exp;
		public int dexp;
		public int expNext;
		public int ups;
		public int level;
		public int energy;
		public int fights;
		public int reals;
		public int stars;
		public int money;
		public int tickets;
		public bool isInited;
		public Item draculaData;
		/// <summary>
		/// Handlers held back by waitingCall until a notify runs while CHNG_DIFFERENT is in the
		/// mask.
		/// </summary>
		private List<Action> diffData = new List<Action>();

		public StoredHeroData ()
		{
		}

		/// <summary>
		/// Only the first non-null hero is bound; later calls are ignored until clear() unbinds it.
		/// </summary>
		public void setHeroData(HeroData data)
		{
			if (data != null && hero == null)
			{
				hero = data;
				hero.addEventListener(GameEvent.ATTRIBUTE_UPDATED, onHeroUpdate);
			}
		}
		
		/// <summary>
		/// Resets isInited so the next bound hero is copied afresh; the stored counters keep their
		/// old values until then.
		/// </summary>
		public void clear()
		{
			if (hero != null)
			{
				hero.removeEventListener(GameEvent.ATTRIBUTE_UPDATED, onHeroUpdate);
				hero = null;
			}
			clearHandlers();
			diffData.Clear();
			isInited = false;
		}
		
		private bool onHeroUpdate(Event evt)
		{
			if (!isInited && hero != null && hero.isInited ())
			{
				isInited = true;
				initData(hero);
			}
			
			notify ();
			
			return false;
		}
		
		private void initData(HeroData data)
		{
			exp = data.exp;
			dexp = data.dexp;
			energy = data.energy;
			fights = data.fights;
			reals = data.reals;
			stars = data.stars;
			money = data.money;
			tickets = data.cts;
			ups = data.ups;
			level = data.lvl;
			
			if (data.heroActual != null)
			{
				heroActual.str = data.heroActual.str;
				heroActual.dex = data.heroActual.dex;
				heroActual.talent = data.heroActual.talent;
				heroActual.vit = data.heroActual.vit;
			}
		}
		
		/// <summary>
		/// A category is reported only when it is requested in changeFlag and also enabled in the
		/// mask; others stay 0. Each delta is the current value minus the snapshot, so money 500
		/// against a stored 420 gives 80, and a negative exp delta is clamped to 0. Deltas must be
		/// taken before _updateData overwrites the snapshot, and with no bound hero any reported
		/// category throws.
		/// </summary>
		public StoredHeroData getChanges(int changeFlag)
		{
			StoredHeroData result = new StoredHeroData();
			if (_hasFlag(changeFlag, CHNG_EXP) && checkFlag(CHNG_EXP))
			{
				result.exp = hero.exp - exp;
				if (result.exp < 0)
				{
					result.exp = 0;
				}
			}
			if (_hasFlag(changeFlag, CHNG_ENERGY) && checkFlag(CHNG_ENERGY))
			{
				result.energy = hero.energy - energy;
			}
			if (_hasFlag(changeFlag, CHNG_FIGHTS) && checkFlag(CHNG_FIGHTS))
			{
				result.fights = hero.fights - fights;
			}		
			if (_hasFlag(changeFlag, CHNG_REAL) && checkFlag(CHNG_REAL))
			{
				result.reals = hero.reals - reals;
			}
			if (_hasFlag(changeFlag, CHNG_STARS) && checkFlag(CHNG_STARS))
			{
				result.stars = hero.stars - stars;
			}		
			if (_hasFlag(changeFlag, CHNG_MONEY) && checkFlag(CHNG_MONEY))
			{
				result.money = hero.money - money;
			}
			if (_hasFlag(changeFlag, CHNG_TICKETS) && checkFlag(CHNG_TICKETS))
			{
				result.tickets = hero.cts - tickets;
			}		
			if (_hasFlag(changeFlag, CHNG_BODY) && checkFlag(CHNG_BODY))
			{
				result.heroActual.str = hero.heroActual.str - heroActual.str;
				result.heroActual.dex = hero.heroActual.dex - heroActual.dex;
				result.heroActual.talent = hero.heroActual.talent - heroActual.talent;
				result.heroActual.vit = hero.heroActual.vit - heroActual.vit;
			}
			
			_updateData(changeFlag);
			return result;
		}
		
		/// <summary>
		/// Advances the snapshot for the same requested and enabled categories. CHNG_LEVEL gets no
		/// delta in getChanges; here it copies ups. When the level differs from the stored one, it
		/// stores the new level and fires a level-up notification, refresh queries and UI updates.
		/// </summary>
		private void _updateData(int changeFlag)
		{
			if (_hasFlag(changeFlag, CHNG_EXP) && checkFlag(CHNG_EXP))
			{
				exp = hero.exp;
				dexp = hero.dexp;
				expNext = hero.expNext;
			}
			if (_hasFlag(changeFlag, CHNG_ENERGY) && checkFlag(CHNG_ENERGY))
			{
				energy = hero.energy;
			}
			if (_hasFlag(changeFlag, CHNG_FIGHTS) && checkFlag(CHNG_FIGHTS))
			{
				fights = hero.fights;
			}		
			if (_hasFlag(changeFlag, CHNG_REAL) && checkFlag(CHNG_REAL))
			{
				reals = hero.reals;
			}
			if (_hasFlag(changeFlag, CHNG_STARS) && checkFlag(CHNG_STARS))
			{
				stars = hero.stars;
			}		
			if (_hasFlag(changeFlag, CHNG_MONEY) && checkFlag(CHNG_MONEY))
			{
				money = hero.money;
			}
			if (_hasFlag(changeFlag, CHNG_TICKETS) && checkFlag(CHNG_TICKETS))
			{
				tickets = hero.cts;
			}		
			if (_hasFlag(changeFlag, CHNG_BODY) && checkFlag(CHNG_BODY))
			{
				heroActual.str = hero.heroActual.str;
				heroActual.dex = hero.heroActual.dex;
				heroActual.talent = hero.heroActual.talent;
				heroActual.vit = hero.heroActual.vit;
			}		
			if (_hasFlag(changeFlag, CHNG_LEVEL) && checkFlag(CHNG_LEVEL))
			{
				ups = hero.ups;
				if (level != hero.lvl)
				{
					GameData.notificationData.sendNotification ("lvlup");
					level = hero.lvl;
					StemCellsHandler.requestStemCells(hero, 0, true);
					NetworkClient.SendQuery ("update.money", null);
					NetworkClient.SendQuery("aquest.list", null, true, 15);
					NetworkClient.SendQuery ("colls.list", null);
					NetworkClient.SendQuery("promo.status", null);
					if (GameData.clubCooldowns != null)
					{
						GameData.clubCooldowns.dispatchEvent(new Event(GameEvent.PLAYER_LEVEL_UP));
						NetworkClient.SendQuery ("gclub.list", null);
					}

					HeroInventory.updateSelfInventory();
					LevelUpForm.StartSession(GameData.canShareReward(true), level);
					GameData.tryRegenQuestsOnServer();
					ConcertHandler.sendRequestList();
					if (GameData.isPointsDataInited())
					{
						NetworkClient.SendQuery("points.price", null);
					}
					
					ClubHandler.requestAccounts();
					NetworkClient.SendQuery("shop.next", null);
				}
			}
		}
		
		public override void notify ()
		{
			notify (0);
		}
		
		/// <summary>
		/// Queued handlers run and are cleared only while CHNG_DIFFERENT is enabled; otherwise they
		/// wait for a later notify.
		/// </summary>
		public override void notify(int flags)
		{
			if (checkFlag(CHNG_DIFFERENT))
			{
				foreach (var handler in diffData)
				{
					if (handler != null)
					{
						handler();
					}
				}
				diffData.Clear();
			}
			base.notify (flags);
		}
		
		/// <summary>
		/// Null handlers are ignored.
		/// </summary>
		public void waitingCall(Action handler)
		{
			if (handler == null)
			{
				return;
			}
			
			if (checkFlag(CHNG_DIFFERENT))
			{
				handler();
			}
			else
			{
				diffData.Add(handler);
			}
		}
		
		public bool checkFlag(int flag)
		{
			return ((change_flags & flag) != 0);
		}
		
		private static bool _hasFlag(int flagSrc, int flagDst)
		{
			return ((flagSrc & flagDst) != 0);
		}
		
		public void setUpdateFlags(int flags)
		{
			setUpdateFlags(flags, false);
		}
		
		public void setUpdateFlags(int flags, bool isNotify)
		{
			change_flags = flags;
			if (isNotify)
			{
				notify ();
			}
		}
		
		public void resetUpdateFlags()
		{
			change_flags = CHNG_ALL;
		}
		
		public bool hasHidedChanges()
		{
			return (change_flags != CHNG_ALL);
		}
		
		public void addFlag(int flag, bool isNotify)
		{
			change_flags |= flag;
			if (isNotify)
			{
				notify ();
			}
		}
		
		/// <summary>
		/// XOR clears the bit only because the check guarantees the bit is set; unchecked, it would
		/// set an absent flag.
		/// </summary>
		public void removeFlag(int flag)
		{
			if (checkFlag(flag))
			{
				change_flags ^= flag;
			}
		}
		
		/// <summary>
		/// Restores the full mask and notifies only when some flag was masked; that notify also
		/// flushes queued handlers.
		/// </summary>
		public void checkForUpdate()
		{
			if (hasHidedChanges())
			{
				resetUpdateFlags();
				notify();
			}
		}
	}
}
