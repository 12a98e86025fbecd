/*
 * Formats a player-to-player message as a sender line linking the hero, a subject line or a
 * no-subject placeholder, a spacer, and then the raw body.
 */
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;

namespace Logic
{
    public class HeroMessage : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int hid;
        [PropertyBinderAttribute] public string n;
        [PropertyBinderAttribute] public string hdr;
        [PropertyBinderAttribute] public string msg;

        public string buildMsg()
        {
            string hmsg = TextManager.Singleton.ParseAndFormat("MAIL_MSG_FROM", Strings.BuildHeroLink(n, hid)) + "\n";
            // A null or empty header switches to the localized no-subject text, so the subject
            // line is never blank.
            hmsg += (string.IsNullOrEmpty(hdr)
                ? TextManager.Singleton.GetText("MAIL_NO_SUBJECT")
                : TextManager.Singleton.ParseAndFormat("MAIL_MSG_HEADER", hdr))
                        + "\n";
            hmsg += "<br=20>";
            // The player-written body is appended last, after the <stop_format> marker, and
            // everything before it comes from templates.
            hmsg += "<stop_format>" + msg;
            return hmsg;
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
