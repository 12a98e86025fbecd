/*
 * Invite settings bound from short protocol keys: invite lifetime, daily invite cap, daily money
 * and star rewards, and a list of allowed social network codes. Each code is split lazily into a
 * letter suffix and a numeric id. The two parallel lists are filled together, so an index in one
 * matches the same index in the other, and every lookup method reads them.
 */
using Logic;
using Logic.ProtocolModels;
using UnityEngine;
using System.Collections.Generic;

namespace Logic
{
	public class FriendInvitesDataConfig : AbstractData
	{
		/// <summary>
		/// Letters followed by digits; "ab12" gives suffix "ab" and id 12.
		/// </summary>
		private const string _SN_REGEXP = "^([A-Za-z]+)([0-9]+)$";

		[PropertyBinder("tl")]  public int  TimeLifeFriendInviteSec;
		[PropertyBinder("mc")]  public int  MaxCountInvitedFriendsPerDay;
		[PropertyBinder("m")]   public int  EveryDayRewardForInviteFriendsMoney;
		[PropertyBinder("s")]   public int  EveryDayRewardForInviteFriendsStars;
		[PropertyBinder("asn")] public List<string> allowedSocialNetworks;

		private bool _dataParsed;

		private List<string> _allowedSnSuffix = new List<string>();
		private List<sbyte> _allowedSnId      = new List<sbyte>();


		public FriendInvitesDataConfig()
		{
		}


		/// <summary>
		/// Exact, case-sensitive match against the parsed suffixes.
		/// </summary>
		public bool IsAllowedSn(string suffix)
		{
			_separateIdAndSuffix(); // Lazy initialization after parse

			for (int i = 0; i < _allowedSnSuffix.Count; i++)
				if (_allowedSnSuffix[i] == suffix)
					return true;

			return false;
		}


		public bool IsAllowedSn(sbyte id)
		{
			_separateIdAndSuffix(); // Lazy initialization after parse

			for (int i = 0; i < _allowedSnId.Count; i++)
				if (_allowedSnId[i] == id)
					return true;

			return false;
		}


		/// <summary>
		/// Returns the id paired with the suffix, or 0 when the suffix is not allowed.
		/// </summary>
		public sbyte GetSnId(string suffix)
		{
			_separateIdAndSuffix(); // Lazy initialization after parse

			for (int i = 0; i < _allowedSnSuffix.Count; i++)
				if (_allowedSnSuffix[i] == suffix && _allowedSnId.Count > i)
					return _allowedSnId[i];

			return 0;
		}


		/// <summary>
		/// Returns the suffix paired with the id, or an empty string when the id is not allowed.
		/// </summary>
		public string GetSnSuffix(sbyte id)
		{
			_separateIdAndSuffix(); // Lazy initialization after parse

			for (int i = 0; i < _allowedSnId.Count; i++)
				if (_allowedSnId[i] == id && _allowedSnSuffix.Count > i)
					return _allowedSnSuffix[i];

			return string.Empty;
		}


		/// <summary>
		/// Runs only once: after _dataParsed is set, later changes to allowedSocialNetworks are not
		/// picked up. Empty entries, entries not matching the pattern, and digits outside sbyte
		/// range (for example "ab200", since 200 exceeds 127) are skipped, and both lists get an
		/// entry only when the parse succeeds.
		/// </summary>
		private void _separateIdAndSuffix()
		{
			if (_dataParsed)
				return;

			foreach (string id in allowedSocialNetworks)
				if (!string.IsNullOrEmpty(id))
				{
					System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(id, _SN_REGEXP);
					if (match.Success && match.Groups.Count > 2)
					{
						sbyte snId = 0;
						if (sbyte.TryParse(match.Groups[2].Value, out snId))
						{
							_allowedSnSuffix.Add(match.Groups[1].Value);
							_allowedSnId.Add(snId);
						}
					}
				}

			_dataParsed = true;
		}
	}
}
