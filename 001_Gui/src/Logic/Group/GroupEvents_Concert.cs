/*
 * Turns a group event record of the concert subtype into a displayable message. GroupEventConcert
 * parses the record through its base class, then passes the inherited t and the same raw object to
 * createMail, which builds and parses a Concert. Concert converts its team list into id/name
 * pairs, and buildMsg renders them as hero links next to the bolded concert name.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;
using GameUtils;
using Gui;

namespace Logic.Group {
	public class GroupEventConcert : MailSubData {
		public const int SUBTYPE_CONCERT = 1;
		protected override IMailBuilder createMail(int subType, object data) {
			switch (subType) {
				// Subtype 1 builds a Concert from the same raw data; any other subtype falls back
				// to the base factory.
				case 1:
					Concert concert = new Concert();
					concert.parse(data, false);
					return concert;
			}
			return base.createMail(subType, data);
		}

		public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown) {
			bool parsed = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
			// Runs after base.parse, so createMail sees t as the base parse left it.
			mail = createMail(t, obj);
			return parsed;
		}
	}

	public class Concert : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public int pid;

		public List<KeyValuePair<int, string>> team;

		[PropertyBinder]
		public int sg;

		[PropertyBinder]
		public string n;

		[PropertyBinder]
		public int rate;

		protected override bool _parseElement(string fieldName, object fieldValue) {
			// The team field is converted by hand: each member becomes a (winnerId, heroName)
			// pair, and any earlier list is replaced.
			if (fieldName == "team") {
				List<ConcertGrandPriTeamMemberProtocolModel> array = fieldValue as List<ConcertGrandPriTeamMemberProtocolModel>;
				team = new List<KeyValuePair<int, string>>();
				foreach (ConcertGrandPriTeamMemberProtocolModel teamMemberData in array) {
					team.Add(new KeyValuePair<int, string>(teamMemberData.winnerId, teamMemberData.heroName));
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		public string buildMsg() {
			string str = string.Empty;
			int id = 0;
			if (null != team && 0 < team.Count) {
				foreach (KeyValuePair<int, string> entry in team) {
					if (0 == id) {
						id = entry.Key;
					}
					// The separator goes before every link but the first, so two members yield
					// "link1, link2".
					if (0 < str.Length) {
						str += ", ";
					}
					str += Strings.BuildHeroLink(entry.Value, entry.Key);
				}
			}
			// The name falls back from n, to the tournament found for a nonzero pid, to "???".
			string concertName = "???";
			if (null != n) {
				concertName = n;
			} else if (0 != pid) {
				Tournament t = GameData.getTournament(pid);
				if (null != t) {
					concertName = TextManager.Singleton.GetText(t.name);
				}
			}
			string concert = FormattedText.getBold(concertName);
			return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_CONCERT", new object[] {str, concert});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}
}
