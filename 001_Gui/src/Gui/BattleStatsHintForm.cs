/*
 * Battle-time tooltip for a hero unit. It shows the name and level, then the base strength,
 * dexterity, talent and vitality. Each stat carries a coloured difference between the unit's
 * actual and base hero values. After the battle has finished, it adds a statistics block with
 * total damage, healing, maximum hit and abilities used. It reuses HeroHintForm's _addParam rows
 * and sizes.
 */
using Battle;
using Common;
using Gui;
using Logic;

namespace Gui
{
    public class BattleStatsHintForm: HeroHintForm
    {
        public BattleStatsHintForm(): base()
        {
        }

        public void Init(BattleUnit unitData)
        {
            // Nothing is added unless the unit exists, is serialized as a hero, and has both base
            // and actual hero data.
            if (unitData == null)
                return;
            BattleSerializer.HeroSerializer serializer = unitData != null ? unitData.getSerializer() as BattleSerializer.HeroSerializer : null;
            if (serializer == null)
                return;
            HeroBase baseHero = unitData.baseHero;
            HeroBase actualHero = unitData.actualHero;
            if (baseHero == null || actualHero == null)
                return;

            string text = serializer.Name + " " + TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", serializer.Lvl);
            addText(text, Graphics.HorzAlign.Center, UnityEngine.Color.black, _fontSize, true);

            addSpace(10);

            // For example, base str 10 and actual str 13 give "10 +3" with the +3 in PLUS_COLOR.
            // Equal values show only the base number.
            string str = baseHero.str.ToString() + _makeDelta(actualHero.str - baseHero.str);
            string dex = baseHero.dex.ToString() + _makeDelta(actualHero.dex - baseHero.dex);
            string tal = baseHero.talent.ToString() + _makeDelta(actualHero.talent - baseHero.talent);
            string vit = baseHero.vit.ToString() + _makeDelta(actualHero.vit - baseHero.vit);

            AnchorWidget baseRow = Spawn<AnchorWidget>();
            _addParam("LABEL_STR", str, baseRow);
            _addParam("LABEL_DEX", dex, baseRow);
            _addParam("LABEL_TAL", tal, baseRow);
            _addParam("LABEL_VIT", vit, baseRow);
            addLine(baseRow);

            // The row is fixed to _paramsWidth (500), as each stat row inside it is.
            baseRow.Width = _paramsWidth;

            // The statistics block appears only once the battle is finished and is read from the
            // hero serializer's Statistic.
            if (unitData.isBattleFinished)
            {
                string _br_ = "<br>";
                BattleSerializer.StatisticSerializer stat = serializer.Statistic;

                text = _br_;
                text += FormattedText.getColored(TextManager.Singleton.ParseAndFormat("BATTLE_STAT_LABEL"), Logic.HintHelper.GRAY_COLOR) + _br_;
                addText(text, Graphics.HorzAlign.Auto, UnityEngine.Color.black, _fontSize, false);

                addSpace(10);
                AnchorWidget statRow = Spawn<AnchorWidget>();
                _addParam("BATTLE_STAT_TOTAL_DMG", stat.TotalDamageGiven.ToString(), statRow);
                _addParam("BATTLE_STAT_TOTAL_HEAL", stat.Healed.ToString(), statRow);
                _addParam("BATTLE_STAT_MAX_DMG", stat.MaxDamageGiven.ToString(), statRow);
                _addParam("BATTLE_STAT_TOTAL_ABILITIES", stat.AbilitiesUsed.ToString(), statRow);
                addLine(statRow);

                statRow.Width = _paramsWidth;
            }
        }

        /// <summary>
        /// Returns empty for 0. A positive delta gets " +" and PLUS_COLOR. A negative delta gets
        /// only a space, because the number supplies its own minus sign: -2 becomes " -2" in
        /// MINUS_COLOR.
        /// </summary>
        private string _makeDelta(int delta)
        {
            uint color = (delta >= 0) ? HintHelper.PLUS_COLOR : HintHelper.MINUS_COLOR;
            string sing = (delta >= 0) ? " +" : " ";

            return (delta != 0)? FormattedText.getColored(sing + delta, color) : string.Empty;
        }
    }
}
