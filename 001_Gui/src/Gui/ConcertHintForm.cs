/*
 * Builds a hint popup describing one concert: name, prizes, local start time, status, requirements
 * and an optional description. show spawns the form, limits its width to 700 and calls _init,
 * which appends text blocks in a fixed order with addText and addSpace. _makePrize and _makeReq
 * each return a single string of lines joined with "<br>". Requirements the hero fails, found from
 * the bitmask returned by proto.checkReq, are colored 0x800000 so they stand out.
 */
using System;
using Common;
using Logic;

namespace Gui
{
    public class ConcertHintForm : CommonHintForm
    {
        public ConcertHintForm() : base(){}

        /// <summary>
        /// Use this rather than the bare constructor, which leaves the hint with no content.
        /// </summary>
        static public ConcertHintForm show(Logic.ConcertData data)
        {
            var hint = Gui.Widget.Spawn<Gui.ConcertHintForm>();
            hint.SetWidthLimit(700);
            hint._init(data);
            return hint;
        }

        void _init(Logic.ConcertData data)
        {
            //Название концерта
            string text   = TextManager.Singleton.GetText(data.proto.name);
            addText(text, Graphics.HorzAlign.Left, UnityEngine.Color.black, 12, true);

            //Призы
            addText(_makePrize(data), Graphics.HorzAlign.Center, UnityEngine.Color.black, 12);

            addSpace(10.0f);

            //Время начала
            DateTime s = LogicSession.UnixTimeToDateTime(data.stm * 1000d);
            DateTime l = s.ToLocalTime();
            // Only the local hour and minute are shown, so a start on another day looks the same
            // as one today.
            text = TextManager.Singleton.ParseAndFormat("CONCERTS_BEGIN", TextHelper.MakeTime(l.Hour, l.Minute, 0));
            addText(text, Graphics.HorzAlign.Center, UnityEngine.Color.black, 12);

            //Статус
            string status = data.noAvail() ? TextManager.Singleton.GetText("CONCERTS_STATUS_NO_AVAIL") : _status2String(data.st);
            text          = TextManager.Singleton.ParseAndFormat("CONCERTS_STATUS", status);
            addText(text, Graphics.HorzAlign.Center, UnityEngine.Color.black, 12);

            addSpace(10.0f);

            //Требования
            addText(_makeReq(data), Graphics.HorzAlign.Center, UnityEngine.Color.black, 12);

            // The description comes after a spacer line, in 0x504050; without proto.desc neither
            // the spacer nor the text is added.
            if (data.proto.desc != null)
            {
                Logic.HintHelper.addLineSpacer(this);
                text = FormattedText.getColored(TextManager.Singleton.GetText(data.proto.desc), 0x504050);
                addText(text, Graphics.HorzAlign.Center, UnityEngine.Color.black, 12);
            }
        }

        /// <summary>
        /// Any status code not listed falls back to the error text, the same as
        /// ConcertStatus.ERROR.
        /// </summary>
        private string _status2String(int status)
        {
            switch (status)
            {
                case Logic.ConcertStatus.NEW:         return TextManager.Singleton.GetText("CONCERTS_STATUS_NEW");
                case Logic.ConcertStatus.REGISTERING: return TextManager.Singleton.GetText("CONCERTS_STATUS_REG");
                case Logic.ConcertStatus.INPROGRESS:  return TextManager.Singleton.GetText("CONCERTS_STATUS_IN_PROGRESS");
                case Logic.ConcertStatus.COMPLETED:   return TextManager.Singleton.GetText("CONCERTS_STATUS_COMPLETE");
                case Logic.ConcertStatus.CANCELED:    return TextManager.Singleton.GetText("CONCERTS_STATUS_CANCELED");
                case Logic.ConcertStatus.ERROR:       return TextManager.Singleton.GetText("CONCERTS_STATUS_ERROR");
            }

            return TextManager.Singleton.GetText("CONCERTS_STATUS_ERROR");
        }

        /// <summary>
        /// The level line is always added. data.l values of 0 or less show as 1, and the range is
        /// shown only when data.L differs, with an upper bound of 0 or less shown as 30. So l=5,L=0
        /// gives "5-30", l=5,L=5 gives "5", and l=0,L=0 gives "1".
        /// </summary>
        private string _makeReq(Logic.ConcertData data)
        {
            string result  = string.Empty;
            string tmp     = string.Empty;
            string styles  = string.Empty;
            bool   reg     = data.pst == "reg";

            HeroData hero   = GameData.hero;
            int      reason = data.proto.checkReq(hero, data);

            tmp = (data.l > 0 ? data.l : 1).ToString();

            if (data.L != data.l)
                tmp += "-" + (data.L > 0 ? data.L : 30);

            // Failing either level bound colors the whole range text.
            if ((reason & Logic.Tournament.REQ_MAX_LEVEL) != 0 ||
                (reason & Logic.Tournament.REQ_MIN_LEVEL) != 0)
            {
                tmp = FormattedText.getColored(tmp, 0x800000);
            }

            result += TextManager.Singleton.ParseAndFormat("CONCERTS_REQ_LEVEL", tmp) + "<br>";
            // reqClass is a bitmask keyed by class id (bit 1 << id), so reqClass 0b101 lists the
            // classes with ids 0 and 2, joined by ", " in the order getClasses yields them.
            if (data.proto.reqClass > 0)
            {
                foreach (var it in GameData.getClasses())
                {
                    if ((data.proto.reqClass & (1 << it.Value.id)) != 0)
                    {
                        if (styles.Length > 0)
                            styles += ", " + TextManager.Singleton.GetText(it.Value.name);
                        else
                            styles = TextManager.Singleton.GetText(it.Value.name);
                    }
                }

                if ((reason & Logic.Tournament.REQ_CLASS) != 0)
                {
                    styles = FormattedText.getColored(styles, 0x800000);
                }

                result += TextManager.Singleton.ParseAndFormat("CONCERTS_REQ_STYLE", styles) + "<br>";
            }

            // At most one warning line is added, checked in this order: cooldown, style, group,
            // ticket. The cooldown warning applies when the concert starts at or before the
            // cooldown end time, and shows that end time.
            int tickets = GameData.hero.getAvailableTicketsCount();
            if (data.stm <= GameData.getConcertCooldownTime())
            {
                DateTime time = LogicSession.UnixTimeToDateTime(GameData.getConcertCooldownTime() * 1000d).ToLocalTime();
                string timeStr = TextHelper.MakeTime(time.Hour, time.Minute, -1);
                result += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("CONCERT_REQ_COOLDOWN", timeStr), 0x800000) + "<br>";
            }
            else if (data.proto.reqClass > 0 && (reason & Logic.Tournament.REQ_CLASS) != 0)
            {
                result += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("CONCERT_REQ_ANOTHER_STYLE", styles), 0x800000) + "<br>";
            }
            else if (data.proto.group && (reason & Logic.Tournament.REQ_GROUP) != 0)
            {
                result += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("CONCERTS_REQ_GROUP"), 0x800000) + "<br>";
            }
            else if (data.proto.reqTicket && tickets <= 0 && !reg && data.st == Logic.ConcertStatus.REGISTERING)
            {
                result += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("CONCERT_REQ_TICKET"), 0x800000) + "<br>";
            }

            // result always holds at least the level line, so the title is always added.
            if (result.Length > 0)
                result = TextManager.Singleton.GetText("CONCERTS_REQ_TITLE") + "<br>" + result;

            return result;
        }

        /// <summary>
        /// Grand prize parts (money, stars, item) are joined with " | ", and the grand prize line
        /// is always emitted, even when all three are zero. The tour line appears only when it has
        /// a part, and the winners line only for more than one winner.
        /// </summary>
        private string _makePrize(Logic.ConcertData data)
        {
            string result = string.Empty;

            //Проверяем, есть ли  гранд-приз
            if (data.prm > 0)
                result += data.prm + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM);

            if (data.prs > 0)
            {
                if (result.Length > 0)
                    result += " | ";

                result += data.prs + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.STARS, Logic.GameRender.IconSize.MEDIUM);
            }

            if (data.pri > 0)
            {
                if (result.Length > 0)
                    result += " | ";
                // pri is an item proto id; the item shows as its icon with the proto name.
                var itmProto = Logic.GameData.getItemProto(data.pri);
                result += Logic.GameRender.GetItemIcon(itmProto, Logic.GameRender.IconSize.MEDIUM, itmProto.name, false);
            }

            result = TextManager.Singleton.ParseAndFormat("CONCERTS_GRAND_PRIZE", result) + "<br>";

            //Приз тура
            string tour = string.Empty;
            // Tour money comes from the concert data (rm), while tour fame comes from the proto.
            if (data.rm > 0)
                tour += data.rm + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM);
            if (data.proto.tourFame > 0)
            {
                if (tour.Length > 0)
                    tour += " | ";
                tour += data.proto.tourFame + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.GLORY, Logic.GameRender.IconSize.MEDIUM);
            }

            if (tour.Length > 0)
                result += TextManager.Singleton.ParseAndFormat("CONCERTS_TOUR_PRIZE", tour) + "<br>";

            //Кол-во победителей
            if (data.proto.winners > 1)
                result += TextManager.Singleton.ParseAndFormat("CONCERTS_WINNERS_COUNT", data.proto.winners) + "<br>";

            return result;
        }
    }
}
