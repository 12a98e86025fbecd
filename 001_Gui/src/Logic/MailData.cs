/*
 * Holds one mail as delivered: timestamp, type, importance flag and a raw description. parse first
 * binds these fields, then picks a sub-data adapter by type and lets it read the description.
 * TYPE_ALL, TYPE_NEWS and any unknown type get a plain MailSubData, whose mail stays null, so its
 * text is MSG_UNKNOWN.
 */
namespace Logic
{
    public class MailData : AbstractData
    {
        public const int IMPORTANT = 1;

        public const int TYPE_ALL = 0;
        public const int TYPE_FIGHT = 1;
        public const int TYPE_QUEST = 2;
        public const int TYPE_EVENTS = 3;
        public const int TYPE_NEWS = 4;

        public const string NO_DATA = "No data";

        [PropertyBinder]
        public int tm;      //  Timestamp

        [PropertyBinder]
        public int type;    //  Mail type

        [PropertyBinder]
        public bool im;     //  Mail is important

        [PropertyBinder]
        private object desc;//  Mail description

        public MailSubData data;

        public bool isNew;

        public MailData()
        {
            isNew = true;
        }

        public override bool parse(object obj, bool notifyChanges, bool ignoreTargetInlines, bool warningUnknown)
        {
            bool res = base.parse(obj, notifyChanges, ignoreTargetInlines, warningUnknown);
            // The description is read by the adapter of the mail's type, which builds the mail.
            switch (type)
            {
                case TYPE_FIGHT: data = new MailFightData(); break;
                case TYPE_QUEST: data = new MailQuestData(); break;
                case TYPE_EVENTS: data = new MailOtherData(); break;
                default: data = new MailSubData(); break;
            }
            // Must follow base.parse, since both type and desc are only set by it.
            data.parse(desc, false);
            return res;
        }
    }
}
