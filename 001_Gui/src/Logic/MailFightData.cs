/*
 * Adapter for duel mails. After the base binding fills the subtype t, parse builds a Fight or
 * RunAway builder from the same object and stores it in mail. Every accessor and setter works only
 * when mail is a Fight. Otherwise getters return NO_FIGHT, 0 or null, and setters do nothing.
 */
using Logic.Mail;

namespace Logic
{
    //  Message about duel
    public class MailFightData : MailSubData
    {
        public const int SUB_TYPE_FIGHT = 1;
        public const int SUB_TYPE_RUNAWAY = 2;

        public MailFightData()
        {
            // Duel mails use COLOR_GRAY for their extra text.
            color = 0;
        }

        public override int getFightResult()
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                // The wr flag decides the outcome: true gives FIGHT_WIN, false gives FIGHT_LOSE.
                return fight.wr ? FIGHT_WIN : FIGHT_LOSE;
            }

            return NO_FIGHT;
        }

        public override bool? isYouAttacker()
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                return fight.at;
            }

            return null;
        }

        public override int getFightId()
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                return fight.bid;
            }

            return 0;
        }

        public override int getOpponentHeroId()
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                return fight.hid;
            }

            return 0;
        }

        /// <summary>
        /// setAtm and setShet write into the Fight builder itself, so later getAtm and getShet
        /// calls read the updated values.
        /// </summary>
        public override void setAtm(long atm)
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                fight.atm = atm;
            }
        }

        public override void setShet(int? shet)
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                fight.shet = shet;
            }
        }

        public override long? getAtm()
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                return fight.atm;
            }

            return null;
        }

        public override int? getShet()
        {
            if (mail is Fight)
            {
                var fight = mail as Fight;
                return fight.shet;
            }

            return null;
        }

        protected override IMailBuilder createMail(int subType, object data)
        {
            AbstractData builder = null;
            switch (subType)
            {
                case SUB_TYPE_FIGHT: builder = new Fight(); break;
                case SUB_TYPE_RUNAWAY: builder = new RunAway(); break;
            }
            // A subtype other than 1 or 2 goes to the base, which returns null, leaving buildMsg
            // to report MSG_UNKNOWN.
            if (builder == null)
                return base.createMail(subType, data);
            builder.parse(data, false);
            return builder as IMailBuilder;
        }

        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            bool res = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
            // Order matters: t is only known after base.parse, and the builder parses the whole
            // object again to read its own fields.
            mail = createMail(t, obj);
            return res;
        }

    }
}
