using System.Collections;
using System.Collections.Generic;

namespace Logic
{
	/// <summary>
	/// What happened while the hero was away: the income from salary, tournaments and victories,
	/// and the attackers who robbed the hero (their lostMoney is negative).
	/// </summary>
	public class OfflineActivitySummary : AbstractData
	{
		[PropertyBinder]
		public int incs;

		[PropertyBinder]
		public int inct;

		[PropertyBinder]
		public int incw;

		public List<LoseAttackHeroInfo> attackers = new List<LoseAttackHeroInfo>();

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "attackers")
			{
				attackers.Clear();
				IEnumerable list = fieldValue as IEnumerable;
				if (list != null)
				{
					foreach (object item in list)
					{
						LoseAttackHeroInfo info = new LoseAttackHeroInfo();
						info.parse(item, false);
						attackers.Add(info);
					}
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		public int GetTotalRobbed()
		{
			int total = 0;
			foreach (LoseAttackHeroInfo info in attackers)
				total += info.lostMoney;
			return total;
		}

		/// <summary>
		/// The whole change of money: the income plus the (negative) robbed money.
		/// </summary>
		public int GetTotal()
		{
			return incs + inct + incw + GetTotalRobbed();
		}

		/// <summary>
		/// The robbers from the smallest loss to the biggest one, so the best robber comes last.
		/// </summary>
		public IEnumerable<LoseAttackHeroInfo> GetOrderedRobbers()
		{
			List<LoseAttackHeroInfo> ordered = new List<LoseAttackHeroInfo>(attackers);
			ordered.Sort((a, b) => b.lostMoney.CompareTo(a.lostMoney));
			return ordered;
		}

		/// <summary>
		/// The robber who took the most money, or null when nobody robbed the hero.
		/// </summary>
		public LoseAttackHeroInfo GetBestRobberInfo()
		{
			LoseAttackHeroInfo best = null;
			foreach (LoseAttackHeroInfo info in attackers)
			{
				if (best == null || info.lostMoney < best.lostMoney)
					best = info;
			}
			return best;
		}

		public int GetBestRobbed()
		{
			LoseAttackHeroInfo best = GetBestRobberInfo();
			return best != null ? best.lostMoney : 0;
		}
	}
}
