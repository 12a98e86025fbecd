/*
 * Builds the hint text fragments for an ability tooltip. OnContextParam is the placeholder
 * callback: it maps each tag name in a hint template to one of the make*Text builders, and hands
 * any other name to HintHelper.ParseHintContext. Each builder reads only the ability prototype,
 * the ability instance and the hero, and returns markup that uses <br>, <nbsp0> and colouring from
 * FormattedText. An empty result means the fragment has nothing to show.
 */
using UnityEngine;
using Logic;
using Common;

namespace Gui
{
    public class AbilTextsHelper
    {
        /// <summary>
        /// Placeholder names recognised in ability hint templates; any other name falls through to
        /// the generic hint parser.
        /// </summary>
        const string TEXT_TAG_IMG = "img",
            TEXT_TAG_TYPE = "type",
            TEXT_TAG_MANA = "mana",
            TEXT_TAG_REQ = "req",
            TEXT_TAG_DESC = "desc";

        /// <summary>
        /// Sets theResult to true when theName was resolved and theValue now holds its text. It
        /// starts at false, so an unknown name that ParseHintContext also rejects leaves the
        /// placeholder unresolved.
        /// </summary>
        public static void OnContextParam(string theName, ref string theValue, ref bool theResult, AbilityProto proto, Ability abil, HeroData hero, IHintData hintData, IHintData defaultData, uint hintColor, bool nextAbil = false)
        {
            theResult = false;
            // With nextAbil set, the type tag is answered with the mana-cost text of
            // abil.nextAbility instead of the type block, so abil must be non-null on this path.
            if (nextAbil && theName == TEXT_TAG_TYPE)
            {
                theValue = makeManaText(proto, abil.nextAbility);
                theResult = true;
                return;
            }

            switch (theName)
            {
                case TEXT_TAG_IMG:
                    theValue = makeImgText(proto, abil);
                    theResult = true;
                    break;
                case TEXT_TAG_TYPE:
                    theValue = makeTypeText(proto, abil);
                    theResult = true;
                    break;
                case TEXT_TAG_MANA:
                    theValue = makeManaText(proto, abil);
                    theResult = true;
                    break;
                case TEXT_TAG_DESC:
                    theValue = makeDescText(proto, abil);
                    theResult = true;
                    break;
                case TEXT_TAG_REQ:
                    theValue = makeReqText(proto, abil, hero);
                    theResult = true;
                    break;
                default:
                    {
                        // Names outside the five ability tags are resolved from hintData, with
                        // defaultData as the fallback set and hintColor for colouring.
                        if (HintHelper.ParseHintContext(theName, hintData, defaultData, hintColor, ref theValue))
                        {
                            theResult = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Lists the class and sex requirements, each on its own line. The result is empty when the
        /// prototype sets neither.
        /// </summary>
        public static string makeReqText(AbilityProto proto, Ability abil, HeroData hero)
        {
            int req = proto.checkRequirements(hero);
            string reqText = string.Empty;
            if (proto.reqClass != GameClass.Default)
            {
                if (!string.IsNullOrEmpty(reqText))
                {
                    reqText = reqText + "<br>";
                }
                string className = proto.reqClassNames();
                // Bit value 2 of the checkRequirements result turns the class names to REQ_COLOR,
                // and bit value 4 does the same for the sex names. For example, req = 6 colours
                // both lines.
                if ((req & 2) != 0)
                {
                    className = FormattedText.getColored(className, Logic.HintHelper.REQ_COLOR);
                }
                string _st = TextManager.Singleton.ParseAndFormat("LABEL_STYLE") + "<nbsp0>";
                reqText = reqText + _st + ": " + className;
            }
            if (proto.reqSex != GameSex.NotSet)
            {
                if (!string.IsNullOrEmpty(reqText))
                {
                    reqText = reqText + "<br>";
                }
                string sexName = proto.reqSexNames();
                if ((req & 4) != 0)
                {
                    sexName = FormattedText.getColored(sexName, Logic.HintHelper.REQ_COLOR);
                }
                string _st = TextManager.Singleton.ParseAndFormat("HINT_REQ_SEX") + "<nbsp0>";
                reqText = reqText + _st + ": " + sexName;
            }
            // A leading <br> separates the block from the text before it. It is only added when at
            // least one requirement line exists, so an unrestricted ability adds nothing.
            if (!string.IsNullOrEmpty(reqText))
            {
                reqText = "<br>" + reqText;
            }
            return reqText;
        }

        public static string makeDescText(AbilityProto proto, Ability abil)
        {
            return FormattedText.getColored(TextManager.Singleton.ParseAndFormat(proto.desc), HintHelper.LABEL_NAME_COLOR);
        }

        public static string makeManaText(AbilityProto proto, Ability abil)
        {
            // Mana cost is only shown for a learned (lvl > 0), non-passive ability with a positive
            // amn. Otherwise the result is empty and callers skip the line.
            if ((abil != null) && (abil.lvl > 0) && (proto.passive == false) && (abil.amn > 0))
            {
                // For example, amn = 15 gives "15<nbsp0>%", which is inserted into the
                // HINT_ABILITY_MANA_COST template. When mnb is positive, the number is coloured
                // with PLUS_COLOR first.
                string text = abil.amn + "<nbsp0>" + "%";
                if (abil.mnb > 0)
                {
                    text = FormattedText.getColored(text, HintHelper.PLUS_COLOR);
                }
                return TextManager.Singleton.ParseAndFormat("HINT_ABILITY_MANA_COST", text);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts with the localised type name. For a learned ability it appends a level line and,
        /// when one exists, the mana-cost line from makeManaText.
        /// </summary>
        public static string makeTypeText(AbilityProto proto, Ability abil)
        {
            string text = string.Empty;
            text += TextManager.Singleton.ParseAndFormat(proto.typeName());
            if ((abil != null) && (abil.lvl > 0))
            {
                string levelText = string.Empty;
                // Shows the mastery as getLevel() out of proto.maxLevel, with the current value in
                // PLUS_COLOR. When getLevel() is 0 this part stays empty.
                if (abil.getLevel() > 0)
                {
                    levelText = TextManager.Singleton.ParseAndFormat("HINT_LABEL_ABILITY_MASTERS", FormattedText.getColored(abil.getLevel().ToString(), HintHelper.PLUS_COLOR), proto.maxLevel);
                }
                if (abil.hasAdditional())
                {
                    string _desc;
                    // Each bonus item adds its adl value, coloured by sign, followed by its name
                    // in parentheses. Entries are separated by a space, but only once the text is
                    // non-empty.
                    foreach (AbilityItem item in abil.abilityItems)
                    {
                        if (levelText.Length != 0)
                        {
                            levelText += " ";
                        }
                        levelText += Item.char2str(item.adl, true, HintHelper.PLUS_COLOR, HintHelper.MINUS_COLOR);
                        _desc = "<nbsp0>";
                        levelText += FormattedText.getColored(" (" + _desc + TextManager.Singleton.ParseAndFormat(item.name) + _desc + ") ", HintHelper.PLUS_COLOR);
                    }
                }
                // The level label is written even when levelText is empty, for example with
                // mastery 0 and no items.
                text += "<br>" + TextManager.Singleton.ParseAndFormat("LABEL_LEVEL") + "<nbsp0>" + ": " + levelText;
                string manaText = makeManaText(proto, abil);
                if (!string.IsNullOrEmpty(manaText))
                {
                    text = text + "<br>" + manaText;
                }
            }
            return text;
        }

        public static string makeImgText(AbilityProto proto, Ability abil)
        {
            // The icon markup comes first, and a trailing <br> pushes the following hint text
            // below it.
            return GameRender.GetAbilityIcon(proto.shortName) + "<br>";
        }
    }
}
