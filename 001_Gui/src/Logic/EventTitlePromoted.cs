/*
 * Describes an event title change by resolving the display name of the new level lvl. It then
 * picks a promotion, demotion or unchanged template from the sign of dl.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    public class EventTitlePromoted : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int pl;
        [PropertyBinderAttribute] public int lvl; // new level
        [PropertyBinderAttribute] public int dl; // 1 - promotion, 0 - not changed, -1 demotion
        [PropertyBinderAttribute] public bool top;

        public EventTitlePromoted() 
        {
        }

        public string buildMsg()
        {
            string title = EventTitleData.titleName(lvl, true);
            string msg = string.Empty;
            // Only the sign matters, so a dl of 2 still reads as promotion and -3 as demotion,
            // while zero falls to the not-changed text.
            if (dl > 0)
            {
                msg = "MAIL_EVENT_TITLE_PROMOTION";
            }
            else if (dl < 0)
            {
                msg = "MAIL_EVENT_TITLE_DEMOTION";
            }
            else
            {
                msg = "MAIL_EVENT_TITLE_NOT_CHANGED";
            }
            return TextManager.Singleton.ParseAndFormat(msg, title);
        }

        public List<ItemProtocolModel> getItems()
        {
            return null;
        }

        public bool hasImages()
        {
            // Returns true so callers treat this notice as carrying images.
            return true;
        }
    }
}
