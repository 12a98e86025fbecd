using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// Base for mail payloads; the subtype-specific mail is built by createMail and the builder
    /// calls delegate to it.
    /// </summary>
    public class MailSubData : AbstractData, IMailBuilder
    {
        public const string MSG_UNKNOWN = "Unknown message";

        //  Additional mail data text colors
        public const int COLOR_GRAY = 0;
        public const int COLOR_YELLOW = 1;
        public const int COLOR_BLUE = 2;
        public const int COLOR_GREEN = 3;
        public const int COLOR_VIOLET = 4;

        //  Duel result
        public const int NO_FIGHT = 0;
        public const int FIGHT_WIN = 1;
        public const int FIGHT_LOSE = 2;

        [PropertyBinder]
        public int t;                       //  Mail subtype

        public IMailBuilder mail;           //  Mail data

        public int color;

        //  Get fight status (if data corresponds to the duel)
        public virtual int getFightResult()
        {
            return NO_FIGHT;
        }

        //  Get fight identifier (if data corresponds to the duel)
        public virtual int getFightId()
        {
            return 0;
        }

        //  Get identifier of opponent hero (if data corresponds to the duel)
        public virtual int getOpponentHeroId()
        {
            return 0;
        }

        public virtual long? getAtm()
        {
            return null;
        }

        public virtual int? getShet()
        {
            return null;
        }

        public virtual bool? isYouAttacker()
        {
            return null;
        }

        public virtual void setAtm(long atm)
        {
        }

        public virtual void setShet(int? shet)
        {
        }

        /// <summary>
        /// The base class builds nothing; subclasses override this to map the subtype t to a mail
        /// builder.
        /// </summary>
        protected virtual IMailBuilder createMail(int subType, object data)
        {
            return null;
        }

        public string buildMsg()
        {
            // Falls back to a fixed "Unknown message" text when no mail was built for the subtype.
            return mail != null ? mail.buildMsg() : MSG_UNKNOWN;
        }

        //!Return subset of itemProtocolModels from struct.
        public List<ProtocolModels.ItemProtocolModel> getItems()
        {
            // Returns null both when there is no mail and when the mail has no items.
            return mail != null ? mail.getItems() : null;
        }

        //!Return true if the mail has images.
		public bool hasImages()
		{
			return mail != null && mail.hasImages();
		}

    }
}
