/*
 * Item hint for pandora boxes that fills the param tag with charge counts and the time until the
 * next charge.
 */
using GameUtils;
using Logic;
using Common;
using UnityEngine;

namespace Gui
{
  public class PandoraHintForm : ItemHintForm
  {
    public PandoraHintForm()
    {
    }

    protected override string _makeParamsText(ItemProto proto, Item item)
    {
      PandoraBoxProto pProto = proto as PandoraBoxProto;
      PandoraBox pBox = item as PandoraBox;

      string result = string.Empty;

      // Prototype-only hints have no item, so they get no charge block.
      if (pProto == null || pBox == null)
        return result;

      result += TextManager.Singleton.ParseAndFormat("HINT_PANDORA_BOX_CHARGES_COUNT", new object[] { pBox.tc, pBox.mx });
      // With ntm set, the time left is ntm times 1000 minus server time in milliseconds. A box
      // with id 0 and no ntm shows its full rtm period instead; any other box gets no time line.
      if (pBox.ntm > 0)
      {
        long timeLeft = pBox.ntm * 1000L - global::GameCore.LogicSession.serverTimeL;

        result += "<br>" + TextManager.Singleton.ParseAndFormat("HINT_PANDORA_BOX_CHARGES_TIME", new object[] { FormattedText.getColored(TextHelper.MakeTimeDiff(timeLeft), HintHelper.MINUS_COLOR) });
      }
      else if( pBox.id == 0 )
      {
        result += "<br>" + TextManager.Singleton.ParseAndFormat("HINT_PANDORA_BOX_CHARGES_TIME", new object[] { FormattedText.getColored(TextHelper.MakeTimeDiff(pBox.rtm * 1000L), HintHelper.MINUS_COLOR) });
      }

      return result;
    }
  }
}
