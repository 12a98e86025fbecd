/*
 * Tooltip for the club card. It shows a title, then either the card's expiry date, when the hero
 * has a VIP account, or a no-card message. A null hero leaves the form empty.
 */
using Common;
using UnityEngine;
using Logic;

namespace Gui
{
    public class CardHintForm: CommonHintForm
    {
        public CardHintForm(): base()
        {

        }

        public void Init(HeroData data)
        {
            if (data != null)
            {
                addText(TextManager.Singleton.ParseAndFormat("CLUB_CARD_HINT_TITLE"), Graphics.HorzAlign.Center, Color.black, 12, true);

                addSpace(10);
                if (data.hasVipAccount())
                {
                    // acu is multiplied by 1000 before conversion, then formatted in local time as
                    // day.month.year, for example "5.03.2024".
                    string date = LogicSession.UnixTimeToDateTime(data.acu * 1000).ToLocalTime().ToString("d.MM.yyyy");
                    addText(TextManager.Singleton.ParseAndFormat("CLUB_CARD_HINT_TEXT", date), Graphics.HorzAlign.Center, Color.black, 12, false);
                }
                else
                {
                    addText(TextManager.Singleton.ParseAndFormat("CLUB_NO_CARD_HINT_TEXT"), Graphics.HorzAlign.Center, Color.black, 12, false);
                }
            }
        }
    }
}
