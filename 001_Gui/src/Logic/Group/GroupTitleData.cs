/*
 * Holds a title id, merit and policy mask, and formats localized title and policy names.
 */
using System;
using Common;
using UnityEngine;

namespace Logic.Group {
	public class GroupTitleData : AbstractData {
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public int merit;

		[PropertyBinder]
		public int policy;

		public static string getTitleName(int titleId) {
			return TextManager.Singleton.GetText("GROUP_RANK_" + titleId);
		}

		public static string getPolicyIdString(int policyId) {
			return TextManager.Singleton.GetText("GROUP_POLICY_" + policyId);
		}

		public static string getPolicyString(int policy) {
			string str = String.Empty;
			int id = 1;
			// Bit 0 is cleared first and never listed; each set bit from 1 up adds "<br>- " and
			// its text, e.g. 10 lists policies 1 and 3, while 0 or 1 gives "-".
			for (int reminderPolicy = policy & ~1; reminderPolicy != 0; ++id) {
				int policyMask = 1 << id;
				if (0 != (reminderPolicy & policyMask)) {
					str += "<br>- ";
					str += getPolicyIdString(id);
					reminderPolicy &= ~policyMask;
				}
			}
			if (string.IsNullOrEmpty(str)) {
				str = "-";
			}
			return str;
		}

		public string getPolicyString() {
			return getPolicyString(policy);
		}
	}
}
