/*
 * Fills the parameters part of an amulet's item hint. It lists the strength, dexterity, talent and
 * vitality percentages, then the ability the amulet grants. Values come from the concrete Amulet
 * when one is given, and from the AmuletProto otherwise. Each part goes on its own <br>-separated
 * line, and only non-empty parts are added.
 */
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
    public class AmuletHintForm : ItemHintForm
    {
        public AmuletHintForm(): base()
        {

        }

        /// <summary>
        /// Returns an empty string when proto is not an AmuletProto. item may be null or a
        /// non-amulet, in which case the prototype values are used.
        /// </summary>
        protected override string _makeParamsText(ItemProto proto, Item item)
        {
            string text = string.Empty;
            AmuletProto ap = proto as AmuletProto;
            Amulet a = item as Amulet;
            if (ap != null)
            {
                // Item.char2str formats each stat. An empty result skips that stat's line, and the
                // lines are written in the order str, dex, tal, vit.
                string str = Item.char2str(a != null ? a.str : ap.str);
                string dex = Item.char2str(a != null ? a.dex : ap.dex);
                string vit = Item.char2str(a != null ? a.vit : ap.vit);
                string tal = Item.char2str(a != null ? a.talent : ap.tal);

                if (!string.IsNullOrEmpty(str))
                {
                    text += TextManager.Singleton.ParseAndFormat("LABEL_STR") + ": " + str + "% " + TextManager.Singleton.ParseAndFormat("LABEL_AMULET_CHAR_BASE");
                }
                if (!string.IsNullOrEmpty(dex))
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "<br>";
                    }
                    text += TextManager.Singleton.ParseAndFormat("LABEL_DEX") + ": " + dex + "% " + TextManager.Singleton.ParseAndFormat("LABEL_AMULET_CHAR_BASE");
                }
                if (!string.IsNullOrEmpty(tal))
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "<br>";
                    }
                    text += TextManager.Singleton.ParseAndFormat("LABEL_TAL") + ": " + tal + "% " + TextManager.Singleton.ParseAndFormat("LABEL_AMULET_CHAR_BASE");
                }
                if (!string.IsNullOrEmpty(vit))
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "<br>";
                    }
                    text += TextManager.Singleton.ParseAndFormat("LABEL_VIT") + ": " + vit + "% " + TextManager.Singleton.ParseAndFormat("LABEL_AMULET_CHAR_BASE");
                }

                // The granted ability is listed only when abilityId is positive and GameData knows
                // a prototype for it. Its name is shown in LIGHTGREEN_COLOR.
                AbilityProto aProto = GameData.abilityProto(ap.abilityId);
                if ((ap.abilityId > 0) && (aProto != null))
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "<br>";
                    }
                    text += TextManager.Singleton.ParseAndFormat("LABEL_HINT_ABILITY") + " ";
                    text += FormattedText.getColored(TextManager.Singleton.ParseAndFormat(aProto.name), HintHelper.LIGHTGREEN_COLOR);

                    // A concrete amulet with a positive abil bonus adds "+N" in level braces after
                    // the ability name. Prototype-only hints never show this bonus.
                    if ((a != null) && (a.abil > 0))
                    {
                        text += " " + TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", "+" + a.abil);
                    }
                }
            }

            return text;
        }
    }
}
