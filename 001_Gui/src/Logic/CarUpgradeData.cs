/*
 * Holds the values bound for one car upgrade step: an fid, a level, stat values st, str, dex, vit,
 * tal and inf, a tm value, and money and atom amounts.
 */
namespace Logic
{
	using static GameCore;
	using Common;
	using GameUtils;


	using UnityEngine;

    public class CarUpgradeData : AbstractData
    {
		[PropertyBinder]
		public int fid;
		
		[PropertyBinder]
		public int lvl;
		
		[PropertyBinder]
		public int st;
		
		[PropertyBinder]
		public int str;
		
		[PropertyBinder]
		public int dex;
		
		[PropertyBinder]
		public int vit;
		
		[PropertyBinder]
		public int tal;
		
		[PropertyBinder]
		public int inf;
		
		[PropertyBinder]
		public int tm;
		
		[PropertyBinder]
		public int money;

		[PropertyBinder]
		public int atom;

		public CarUpgradeData()
		{
		}

	}
}
