/*
 * Shows a hero's level tooltip: a header with the level, then notices when ups is positive or dexp
 * is 0. After that come current experience, experience left to the next level, and the dexp limit
 * when it is positive.
 */
using GameUtils;
using Logic;
using Common;
using UnityEngine;

namespace Gui
{
  public class LevelHintForm : CommonHintForm
  {
    public LevelHintForm()
    {
      // Adds 70 to the width limit set by the base class.
      _widthLimit += 70;
    }

    public void Init(HeroData data)
    {
      if (data != null)
      {
        addText(TextManager.Singleton.ParseAndFormat("HDR_HINT_LEVEL_HEADER", new object[]{data.lvl}), Graphics.HorzAlign.hAlignLeft, Color.black, 12, true);
        addSpace(10);
        if (data.ups > 0)
        {
          addText(string.Empty, Graphics.HorzAlign.hAlignCenter, Color.black, 12, false).TextId = "HDR_HINT_TRAINING";
          HintHelper.addLineSpacer(this);
        }
        if (data.dexp == 0)
        {
          addText(string.Empty, Graphics.HorzAlign.hAlignCenter, Color.black, 12, false).TextId = "HDR_HINT_EXP_FULL_TEXT";
          HintHelper.addLineSpacer(this);
        }
        // The second value is expNext - exp; exp 750 with expNext 1000 shows 250.
        addText(TextManager.Singleton.ParseAndFormat("HDR_HINT_LEVEL_TEXT", new object[]{data.exp + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, GameRender.IconSize.MEDIUM), (data.expNext - data.exp) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, GameRender.IconSize.MEDIUM)}), Graphics.HorzAlign.hAlignCenter, Color.black, 12, false);
        if (data.dexp > 0)
        {
          addText(TextManager.Singleton.ParseAndFormat("HDR_HINT_LEVEL_LIMIT", new object[]{data.dexp + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, GameRender.IconSize.MEDIUM)}), Graphics.HorzAlign.hAlignCenter, Color.black, 12, false);
        }
      }
    }
  }
}
