/*
 * Turns the remaining group event subtypes into displayable messages. GroupEventOther parses the
 * event record through its base class, then hands the inherited t and the same raw object to
 * createMail. createMail picks a builder class by subtype, parses the data into it and stores it
 * as mail. Each builder binds its fields from the record and builds its text in buildMsg by
 * formatting a localized key with hero, group or region names; none of them return items or report
 * images.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;
using GameUtils;
using Gui;

namespace Logic.Group {
	public class GroupEventOther : MailSubData {
		/// <summary>
		/// Subtype 11 matches no case in createMail and falls through to base.createMail.
		/// </summary>
		public const int SUBTYPE_GROUP_CREATED = 1;
		public const int SUBTYPE_JOIN_REQUEST = 2;
		public const int SUBTYPE_LEAVE_GROUP = 3;
		public const int SUBTYPE_LEADER_CHANGED = 4;
		public const int SUBTYPE_REGION_LOST = 5;
		public const int SUBTYPE_REGION_OCCUPIED = 6;
		public const int SUBTYPE_WAR_START = 7;
		public const int SUBTYPE_WAR_COOLDOWN = 8;

		public const int SUBTYPE_WAR_IMMUNITY = 9;
		public const int SUBTYPE_WAR_FINISH = 10;

		public const int SUBTYPE_REGION_SELECT = 12;

		public const int SUBTYPE_LEADER_WILL_CHANGED = 13;

		/// <summary>
		/// Each case creates a fresh builder and parses the raw data into it with parse(data,
		/// false); the subtype values are distinct, so the order of cases has no effect.
		/// </summary>
		protected override IMailBuilder createMail(int subType, object data) {
			switch (subType) {
				case SUBTYPE_GROUP_CREATED:
					GroupCreated groupCreated = new GroupCreated();
					groupCreated.parse(data, false);
					return groupCreated;
				case SUBTYPE_JOIN_REQUEST:
					JoinRequest joinRequest = new JoinRequest();
					joinRequest.parse(data, false);
					return joinRequest;
				case SUBTYPE_LEAVE_GROUP:
					LeaveGroup leaveGroup = new LeaveGroup();
					leaveGroup.parse(data, false);
					return leaveGroup;
				case SUBTYPE_LEADER_WILL_CHANGED:
					GroupLeaderWillChanged leaderWillChanged = new GroupLeaderWillChanged();
					leaderWillChanged.parse(data, false);
					return leaderWillChanged;
				case SUBTYPE_LEADER_CHANGED:
					GroupLeaderChanged leaderChanged = new GroupLeaderChanged();
					leaderChanged.parse(data, false);
					return leaderChanged;
				case SUBTYPE_REGION_LOST:
					MapRegion mapRegionLost = new MapRegion();
					mapRegionLost.parse(data, false);
					return mapRegionLost;
				// Lost and occupied regions share MapRegion; win is not a bound field, so it is
				// set here after parsing and selects the WIN text, while the lost case keeps the
				// default false.
				case SUBTYPE_REGION_OCCUPIED:
					MapRegion mapRegionOccupied = new MapRegion();
					mapRegionOccupied.parse(data, false);
					mapRegionOccupied.win = true;
					return mapRegionOccupied;
				case SUBTYPE_WAR_START:
					WarStartEvent warStartEvent = new WarStartEvent();
					warStartEvent.parse(data, false);
					return warStartEvent;
				case SUBTYPE_WAR_COOLDOWN:
					WarCooldownEvent warCooldownEvent = new WarCooldownEvent();
					warCooldownEvent.parse(data, false);
					return warCooldownEvent;
				case SUBTYPE_WAR_IMMUNITY:
					WarImmunityEvent warImm = new WarImmunityEvent();
					warImm.parse(data, false);
					return warImm;
				case SUBTYPE_WAR_FINISH:
					WarFinishEvent warF = new WarFinishEvent();
					warF.parse(data, false);
					return warF;
				case SUBTYPE_REGION_SELECT:
					MapRegionSelect select = new MapRegionSelect();
					select.parse(data, false);
					return select;
			}
			return base.createMail(subType, data);
		}

		/// <summary>
		/// Like the other event wrappers, every parse rebuilds mail, replacing the previous
		/// builder.
		/// </summary>
		public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown) {
			bool parsed = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
			mail = createMail(t, obj);
			return parsed;
		}
	}

	/// <summary>
	/// Announces a new group: the leader link comes first, the group link second.
	/// </summary>
	public class GroupCreated : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int grId;

		[PropertyBinder]
		public string gn;

		[PropertyBinder]
		public int ldrId;

		[PropertyBinder]
		public string n;

		public string buildMsg() {
			string str1 = Strings.BuildHeroLink(n, ldrId);
			string str2 = Strings.BuildGroupLink(gn, grId);
			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_CREATED", new object[] {str1, str2});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	/// <summary>
	/// buildMsg and the is* helpers test st against the raw values 0, 1 and 2, which equal
	/// STATUS_NEW, STATUS_REVOKED and STATUS_ACCEPTED.
	/// </summary>
	public class JoinRequest : AbstractData, IMailBuilder {
		public const int STATUS_NEW = 0;
		public const int STATUS_REVOKED = 1;
		public const int STATUS_ACCEPTED = 2;

		[PropertyBinder]
		public int rid;

		[PropertyBinder]
		public int hid;

		[PropertyBinder]
		public long tm;

		[PropertyBinder]
		public int st;

		[PropertyBinder]
		public string n;

		public string buildMsg() {
			string str = Strings.BuildHeroLink(n, hid);
			// Any st outside 0 to 2 matches no case, and the bare hero link is returned
			// unformatted.
			switch (st) {
				case 0:
					str = TextManager.Singleton.ParseAndFormat("GROUP_REQ_WANT", new object[] {str});
					break;
				case 2:
					str = TextManager.Singleton.ParseAndFormat("GROUP_REQ_ACCEPT", new object[] {str});
					break;
				case 1:
					str = TextManager.Singleton.ParseAndFormat("GROUP_REQ_REVOKE", new object[] {str});
					break;
			}
			return str;
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}

		public bool isNew() {
			return st == 0;
		}

		public bool isAccepted() {
			return st == 2;
		}

		public bool isRevoked() {
			return st == 1;
		}
	}

	public class LeaveGroup : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int hid;

		[PropertyBinder]
		public string n;

		[PropertyBinder]
		public int chId;

		[PropertyBinder]
		public string chn;

		public string buildMsg() {
			string str = Strings.BuildHeroLink(n, hid);
			// A chId of 0 or equal to hid gives the leave text with one argument; any other chId
			// gives the removal text with the chId link first and the member link second.
			return chId == 0 || chId == hid
				? TextManager.Singleton.ParseAndFormat("GROUP_EVENT_LEAVE", new object[] {str})
				: TextManager.Singleton.ParseAndFormat("GROUP_EVENT_WAS_REMOVED", new object[] {Strings.BuildHeroLink(chn, chId), str});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class GroupLeaderChanged : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int hid;

		[PropertyBinder]
		public string n;

		[PropertyBinder]
		public int ldrId;

		[PropertyBinder]
		public string ldr;

		public string buildMsg() {
			string he = Strings.BuildHeroLink(n, hid);
			string le = Strings.BuildHeroLink(ldr, ldrId);
			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_LEADER_CHANGED", new object[] {he, le});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class GroupLeaderWillChanged : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int time;

		public string buildMsg() {
			// time is scaled by a long 1000, so the product cannot overflow int, e.g. 3600 becomes
			// 3600000 before MakeTimeDiff formats it.
			string msg = TextHelper.MakeTimeDiff(time * 1000L);
			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_LEADER_WILL_CHANGED", new object[] {msg});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	/// <summary>
	/// Region won or lost message; win chooses the key suffix and is not filled by parsing.
	/// </summary>
	public class MapRegion : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int rgn;

		[PropertyBinder]
		public int b;

		public bool win;

		public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown) {
			bool parsed = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
			return parsed;
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public string buildMsg() {
			RegionData region = GameData.getRegion(rgn);
			// An unknown region id yields "???" instead of a localized name.
			string rname = null != region ? TextManager.Singleton.GetText(region.name) : "???";
			// The key is built by suffix, e.g. win true gives GROUP_EVENT_MAP_REGION_WIN.
			string msg = TextManager.Singleton.ParseAndFormat("GROUP_EVENT_MAP_REGION_" + (win ? "WIN" : "LOST"), new object[] {rname});
			return msg;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class MapRegionSelect : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int rgn;

		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string n;

		public bool win;

		public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown) {
			bool parsed = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
			return parsed;
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public string buildMsg() {
			RegionData region = GameData.getRegion(rgn);
			string rname = null != region ? TextManager.Singleton.GetText(region.name) : "???";
			// n is passed as plain text, not as a hero link, ahead of the region name.
			string msg = TextManager.Singleton.ParseAndFormat("GROUP_EVENT_MAP_REGION_SELECT", new object[] {n, rname});
			return msg;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class WarStartEvent : AbstractData, IMailBuilder {
		[PropertyBinder]
		public bool at;

		[PropertyBinder]
		public int gid;

		[PropertyBinder]
		public string gn;

		[PropertyBinder]
		public int st;

		public string buildMsg() {
			// st is multiplied by 1000 as a double before conversion, then shown in the local time
			// zone.
			DateTime startDate = LogicSession.UnixTimeToDateTime(st * 1000d).ToLocalTime();
			string date = TextHelper.formatDate(startDate);

			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_WAR_START", new object[] {Strings.BuildGroupLink(gn, gid), date});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class WarCooldownEvent : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int hid;

		[PropertyBinder]
		public string n;

		[PropertyBinder]
		public int tm;

		public string buildMsg() {
			// The remaining time is tm scaled by 1000 minus the server time, e.g. 50000 − 20000 =
			// 30000; it passes through Utils.truncateTime before MakeTimeDiff formats it, and the
			// result is shown in bold.
			int lostTimeInMilliseconds = (tm * 1000) - ((int) GameCore.LogicSession.serverTimeL);
			string cooldownText = TextHelper.MakeTimeDiff(GameUtils.Utils.truncateTime(lostTimeInMilliseconds));

			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_WAR_COOLDOWN", new object[] {FormattedText.getBold(cooldownText)});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class WarImmunityEvent : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int hid;

		[PropertyBinder]
		public string n;

		[PropertyBinder]
		public long wimmst;

		[PropertyBinder]
		public long wimmend;
		public string buildMsg() {
			// Only the hour of each local time is kept and minutes are dropped, e.g. 14:35 becomes
			// MakeTime(14, 0, 0).
			int st = LogicSession.UnixTimeToDateTime(wimmst).ToLocalTime().Hour;
			int end = LogicSession.UnixTimeToDateTime(wimmend).ToLocalTime().Hour;
			string date1 = TextHelper.MakeTime(st, 0, 0);
			string date2 = TextHelper.MakeTime(end, 0, 0);
			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_WAR_IMMUNITY", new object[] {date1, date2});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}

	public class WarFinishEvent : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int gid;

		[PropertyBinder]
		public string gn;

		[PropertyBinder]
		public bool wn;

		[PropertyBinder]
		public int wid;
		public string buildMsg() {
			// wn picks the win or lose text; both take only the link built from gn and gid.
			string msg = wn ? "GROUP_EVENT_WAR_FINISH_WIN" : "GROUP_EVENT_WAR_FINISH_LOSE";

			return TextManager.Singleton.ParseAndFormat(msg, new object[] {Strings.BuildGroupLink(gn, gid)});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}
}
