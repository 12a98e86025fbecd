/*
 * Decodes a group policy bitmask into ten boolean flags and dispatches GROUP_POLICY_CHANGED when
 * init is asked to notify and the mask has changed.
 */
using GameUtils;

namespace Logic.Group {
	public class GroupPolicy : EventDispatcher {
		/// <summary>
		/// Each POLICY_ constant is the bit index of the mask init tests for the matching flag,
		/// e.g. POLICY_GROUP_WAR 9 is 512; POLICY_MAX is the count.
		/// </summary>
		public const int POLICY_CHAT_MESSAGE = 0;
		public const int POLICY_CREATE_SUBJECTS = 1;
		public const int POLICY_APPLY_MEMBERS = 2;
		public const int POLICY_REMOVE_MEMBERS = 3;
		public const int POLICY_MSG_MODERATOR = 4;
		public const int POLICY_CHANGE_DESC = 5;
		public const int POLICY_ASSIGN_RANKS = 6;
		public const int POLICY_EDIT_RANKS = 7;
		public const int POLICY_SET_MAP_FLAG = 8;
		public const int POLICY_GROUP_WAR = 9;
		public const int POLICY_MAX = 10;
		/// <summary>
		/// Starts at -1, so a first init with any other mask counts as a change.
		/// </summary>
		public int flags = -1;
		public bool chat;
		public bool messNew;
		public bool memJoin;
		public bool memDel;
		public bool messDel;
		public bool descChange;
		public bool rankAssign;
		public bool rankModify;
		public bool mapFlag;
		public bool groupWar;

		public GroupPolicy(int policy) {
			init(policy, false);
		}

		public void init(int policy, bool needNotify) {
			chat = (0U < (policy & 1));
			messNew = (0U < (policy & 2));
			memJoin = (0U < (policy & 4));
			memDel = (0U < (policy & 8));
			messDel = (0U < (policy & 16));
			descChange = (0U < (policy & 32));
			rankAssign = (0U < (policy & 64));
			rankModify = (0U < (policy & 128));
			mapFlag = (0U < (policy & 256));
			groupWar = (0U < (policy & 512));
			// The booleans are rewritten on every call, but flags and the event change only when
			// the mask differs.
			if (flags != policy) {
				flags = policy;
				if (needNotify) {
					notify();
				}
			}
		}

		public void notify() {
			dispatchEvent(new Event(GameEvent.GROUP_POLICY_CHANGED));
		}
	}
}
