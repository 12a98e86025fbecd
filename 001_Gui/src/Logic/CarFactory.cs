/*
 * Tracks one player car factory: its level, upgrade timing, stocked resources res1..res3 against
 * upgrade costs upr1..upr3, and an optional car whose upgrade can keep the factory busy. tm is in
 * seconds and is compared with millisecond server times divided by 1000. Resource ids are mapped
 * to slots through the factory prototype.
 */
namespace Logic
{
	using static GameCore;
	using Common;
	using GameUtils;

	using System;

	using UnityEngine;

	public class CarFactory : AbstractData
	{

		[PropertyBinder]
		public int id;
		
		[PropertyBinder]
		public int lvl;

		[PropertyBinder]
		public int tm; // end of updating

		[PropertyBinder]
		public int stm;

		[PropertyBinder]
		public int res1;

		[PropertyBinder]
		public int res2;
		
		[PropertyBinder]
		public int res3;

		[PropertyBinder]
		public bool ul;

		[PropertyBinder]
		public int uptm;

		[PropertyBinder]
		public int upr1;

		[PropertyBinder]
		public int upr2;
		
		[PropertyBinder]
		public int upr3;

		public bool isUpgrading;

		public Car upgradedCar;

		public CarFactory()
		{
		}

		protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool result = base._parseData(obj, ignoreTargetInlines, warningUnknown);
			// Recomputed after every parse from the current server time, so it is a snapshot that
			// goes stale once tm passes.
			isUpgrading = !isReady(GameCore.LogicSession.serverTimeL);
			return result;
		}

		public FactoryProto proto()
		{
			return GameData.getFactory(id);
		}

		public bool isReady(long stm)
		{
			return isReady(stm, false);
		}

		public bool isReady(long stm, bool checkCar)
		{
			// With checkCar, the factory also has to be free of a car upgrade still running for
			// it.
			return (this.tm <= stm / 1000L) && (!checkCar || !isBusy(stm));
		}

		public bool isBusy(long stm)
		{
			// Busy only if the car belongs to this factory by fid and its own upgrade has not
			// finished.
			return upgradedCar != null && upgradedCar.fid == this.id && !upgradedCar.isReady(stm);
		}

		public bool isLocked()
		{
			return !ul;
		}

		public int minutesToAccelerate(long stm)
		{
			int dt = tm - (int)(stm / 1000L);
			// Partial minutes truncate but never drop below 1: dt 30 gives 1, dt 150 gives 2, and
			// a finished upgrade gives 0.
			return dt > 0 ? Math.Max(1, dt / 60) : 0;
		}

		public bool isCanUpgrade()
		{
			return res1 >= upr1 && res2 >= upr2 && res3 >= upr3 && lvl < FactoryProto.MAX_LEVEL;
		}

		public void setResource(int resourceId, int count)
		{
			// The first slot whose prototype resource matches wins; an unknown id or a missing
			// prototype changes nothing.
			FactoryProto proto = this.proto();
			if (proto!= null)
			{
				if (proto.res1 == resourceId)
				{
					res1 = count;
				}
				else if (proto.res2 == resourceId)
				{
					res2 = count;
				}
				else if (proto.res3 == resourceId)
				{
					res3 = count;
				}
			}
		}

		public void addResource(int resourceId, int count)
		{
			// Same slot mapping as setResource, but adds to the stock instead of replacing it.
			FactoryProto proto = this.proto();
			if (proto != null)
			{
				if (proto.res1 == resourceId)
				{
					res1 += count;
				}
				else if (proto.res2 == resourceId)
				{
					res2 += count;
				}
				else if (proto.res3 == resourceId)
				{
					res3 += count;
				}
			}
		}

		public long upgradeProgress(long curtm)
		{
			int curts = (int)(curtm / 1000L);
			return (tm > 0 && stm > 0) ? (1 * (curts - stm) / (tm - stm)) : 0;
		}

		public string buildUpgradeTime(long stm)
		{
			long ltm = GameUtils.Utils.truncateTime(tm * 1000L - stm, true);
			return TextHelper.MakeTimeDiff(ltm, ltm < 86400000L, ltm < 300000L);
		}

	}

}
