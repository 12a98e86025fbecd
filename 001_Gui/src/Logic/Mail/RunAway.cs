/*
 * Renders a run-away fight notice that links the other hero; the template key depends on who ran
 * and whether it was a retry.
 */
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;

namespace Logic.Mail
{
    public class RunAway : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int hid;
        [PropertyBinderAttribute] public string n;
        [PropertyBinderAttribute] public bool at;
        [PropertyBinderAttribute] public bool rt;

        public string buildMsg()
        {
            // at picks the attacker or defender wording, and rt appends _RETRY. For example, at
            // true and rt true give MAIL_FIGHT_RUNAWAY_RETRY.
            string msgId = at ? "MAIL_FIGHT_RUNAWAY" : "MAIL_FIGHT_YOU_RUNAWAY";
            if (rt)
            {
                msgId += "_RETRY";
            }
            return TextManager.Singleton.ParseAndFormat(msgId, Strings.BuildHeroLink(n, hid));
        }

        public List<ItemProtocolModel> getItems()
        {
            return null;
        }

        public bool hasImages()
        {
            return false;
        }
    }
}
