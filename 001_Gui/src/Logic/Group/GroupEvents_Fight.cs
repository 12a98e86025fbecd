/*
 * Turns a group event record of the fight subtype into a message: GroupEventFight parses the
 * record, then createMail builds a Fight from the same raw data using the inherited t.
 * Fight.buildMsg links both heroes and picks its text by the at flag.
 */
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;
using GameUtils;

namespace Logic.Group {
	public class GroupEventFight : MailSubData {
		public const int SUBTYPE_FIGHT = 1;
		protected override IMailBuilder createMail(int subType, object data) {
			switch (subType) {
				case 1:
					Fight fight = new Fight();
					fight.parse(data, false);
					return fight;
			}
			return base.createMail(subType, data);
		}

		public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown) {
			bool parsed = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
			mail = createMail(t, obj);
			return parsed;
		}
	}

	public class Fight : AbstractData, IMailBuilder {
		[PropertyBinder]
		public int bid;

		[PropertyBinder]
		public int hid;

		[PropertyBinder]
		public string n;

		[PropertyBinder]
		public int eid;

		[PropertyBinder]
		public string en;

		[PropertyBinder]
		public bool at;

		[PropertyBinder]
		public bool wr;

		public string buildMsg() {
			string h = Strings.BuildHeroLink(n, hid);
			string e = Strings.BuildHeroLink(en, eid);
			// at true gives the attacking text and false the attacked text; both take the hero
			// link first and the enemy link second.
			string m = at ? "GROUP_EVENT_ATTACK" : "GROUP_EVENT_ATTACKED";
			return TextManager.Singleton.ParseAndFormat(m, new object[] {h, e});
		}

		public List<ItemProtocolModel> getItems() {
			return null;
		}

		public bool hasImages() {
			return false;
		}
	}
}
