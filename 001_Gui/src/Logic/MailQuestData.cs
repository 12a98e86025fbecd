/*
 * Adapter for quest mails: parse binds the subtype t, then builds a BattleQuest or TextQuest from
 * the same object. Only a BattleQuest reports a fight, through its wr flag and bid; text quests
 * and unknown subtypes give NO_FIGHT and 0.
 */
namespace Logic
{
    // Proxy for mails about quest
    // To distinct execution and battle with second page
    public class MailQuestData : MailSubData
    {
        public const int SUBTYPE_BATTLE_QUEST = 1;
        public const int SUBTYPE_TEXT_QUEST = 2;

        public MailQuestData()
        {
            // Quest mails use COLOR_VIOLET for their extra text.
            color = 4;
        }

        public override int getFightResult()
        {
            if(mail is BattleQuest)
            {
                BattleQuest q = mail as BattleQuest;
                return (q.wr) ? FIGHT_WIN : FIGHT_LOSE;
            }
            return NO_FIGHT;
        }

        public override int getFightId()
        {
            if (mail is BattleQuest)
            {
                BattleQuest q = mail as BattleQuest;
                return q.bid;
            }
            return 0;
        }

        protected override IMailBuilder createMail(int subType, object data)
        {
            Quest builder = null;
            switch (subType)
            {
                case SUBTYPE_BATTLE_QUEST: builder = new BattleQuest(); break;
                case SUBTYPE_TEXT_QUEST: builder = new TextQuest(); break;
            }
            // Subtypes other than 1 and 2 fall to the base, which returns null, so buildMsg
            // reports MSG_UNKNOWN.
            if (builder == null)
                return base.createMail(subType, data);
            builder.parse(data, false);
            return builder;
        }

        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            bool res = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
            // Runs after base.parse because t is unset until then.
            mail = createMail(t, obj);
            return res;
        }

    }
}
