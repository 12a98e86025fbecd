/*
 * Explains why a concert subscription ended. It resolves a display name for the concert and for an
 * optional winning tournament, then picks one of four templates by a fixed priority: win, level
 * range, removal, or plain cancel.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic.Mail
{
    public class ConcertCancel : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int id;
        [PropertyBinderAttribute] public int pid;
        [PropertyBinderAttribute] public bool rm;
        [PropertyBinderAttribute] public int winId;
        [PropertyBinderAttribute] public int l;
        [PropertyBinderAttribute] public int L;
        [PropertyBinderAttribute] public string n; // option name
        [PropertyBinderAttribute] public string win; // option win tournament name

        public string buildMsg()
        {
            string msg = string.Empty;
            string name = "???";
            // An explicit n is localized through GetText; otherwise a positive pid looks up the
            // tournament, whose name is also localized; failing both, ??? is used.
            if (n != null)
            {
                name = TextManager.Singleton.GetText(n);
            }
            else if (pid > 0)
            {
                Tournament t = GameData.getTournament(pid);
                if (t != null)
                {
                    name = TextManager.Singleton.GetText(t.name);
                }
            }
            string winname = "???";
            // An explicit win string is used as is, unlike n, which is localized; the tournament
            // fallback is localized.
            if (win != null)
            {
                winname = win;
            }
            else if (winId > 0)
            {
                Tournament t = GameData.getTournament(winId);
                if (t != null)
                {
                    winname = TextManager.Singleton.GetText(t.name);
                }
            }

            // Priority order: a positive winId wins even if l and L are set; the level-range text
            // needs both l and L positive; rm applies only when neither holds; the cancel text is
            // the fallback.
            if (winId > 0)
            {
                msg = TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_UNSUBSCRIBE_WIN_TEXT", name, winname);
            }
            else if (l > 0 && L > 0)
            {
                // Example: l 3 and L 10 format the unsubscribe text with the name, 3 and 10.
                msg = TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_UNSUBSCRIBE_TEXT", name, l, L);
            }
            else if (rm)
            {
                // Only the removal text bolds the concert name; the other templates receive it
                // plain.
                msg = TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_REMOVE_TEXT", FormattedText.getBold(name));
            }
            else
            {
                msg = TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_CANCEL_TEXT", name);
            }

            return msg;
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
