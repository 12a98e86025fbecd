/*
 * Builds the fight report: an opening line about attacking or being attacked, followed either by a
 * loot or loss sentence with the money amount or by a closing period. The opponent is an NPC shown
 * in bold or a player shown as a hero link. buildMsg writes back to n and money, and hasImages
 * reads money.
 */
using System.Collections.Generic;
using Common;
using Gui;
using Logic.ProtocolModels;

namespace Logic.Mail
{
    public class Fight : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int bid;
        [PropertyBinderAttribute] public int npc;
        [PropertyBinderAttribute] public bool wr;
        [PropertyBinderAttribute] public int hid;
        [PropertyBinderAttribute] public string n;
        [PropertyBinderAttribute] public int nid;
        [PropertyBinderAttribute] public bool at;
        [PropertyBinderAttribute] public bool rt;
        [PropertyBinderAttribute] public int money;
        public long? atm;
        public int? shet;

        public string buildMsg()
        {
            // n is filled in place: an empty name with a nonzero nid comes from the NPC name
            // lookup, and a name still null with a positive npc comes from the NPC prototype.
            // Later calls see the stored value.
            if (string.IsNullOrEmpty(n) && nid != 0)
            {
                n = GameData.getNpcName(nid);
            }
            if (npc > 0 && n == null)
            {
                NPCProto proto = GameData.getNpc(npc);
                if (proto != null)
                {
                    n = proto.name;
                }
            }

            // The key is composed from flags: attack or attacked, plus _RETRY when rt is set. For
            // example, at false and rt true give MAIL_FIGHT_ATTACKED_RETRY.
            string msgId = at ? "MAIL_FIGHT_ATTACK" : "MAIL_FIGHT_ATTACKED";
            if (rt)
            {
                msgId += "_RETRY";
            }
            string msg = string.Empty;
            // A positive npc means the opponent is an NPC, shown as bold text without a link;
            // otherwise a hero link from n and hid is used.
            if (npc > 0)
            {
                msg = TextManager.Singleton.ParseAndFormat(msgId, FormattedText.getBold(n));
            }
            else
            {
                msg = TextManager.Singleton.ParseAndFormat(msgId, Strings.BuildHeroLink(n, hid));
            }

            // money is overwritten with its absolute value, so the amount never prints with a
            // minus sign; whether the money was won or lost is decided by wr alone.
            money = System.Math.Abs(money);
            if (money != 0)
            {
                // wr selects loot or lost, and _DEFEND is appended when the hero did not attack,
                // giving four possible keys.
                if (wr)
                {
                    msgId = "MAIL_FIGHT_LOOT";
                }
                else
                {
                    msgId = "MAIL_FIGHT_LOST";
                }
                if (!at)
                {
                    msgId += "_DEFEND";
                }

                string moneyStr = GameRender.FormatAsMoney(money, 9);
                if (!wr)
                {
                    // Lost amounts are wrapped in the fixed color value passed to getColored; won
                    // amounts stay uncolored.
                    moneyStr = FormattedText.getColored(moneyStr, 0x800000);
                }
                // Only the attacker's MAIL_FIGHT_LOST key joins the opening line without a space;
                // the other three keys are preceded by one.
                msg += (msgId == "MAIL_FIGHT_LOST" ? string.Empty : " ")
                    + TextManager.Singleton.ParseAndFormat(msgId, moneyStr + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, true));
            }
            else
            {
                // With no money involved, the opening line is closed with a period.
                msg += ".";
            }

            return msg;
        }

        public List<ItemProtocolModel> getItems()
        {
            return null;
        }

        public bool hasImages()
        {
            // Non-zero money means the text contains a currency icon; the absolute value taken in
            // buildMsg does not change this test.
            return money != 0;
        }
    }
}
