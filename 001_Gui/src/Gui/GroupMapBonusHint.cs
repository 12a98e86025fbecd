/*
 * Tooltip that lists the bonuses of a map region group in a single left-aligned text. Each bonus
 * supplies its own hint text.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;
using Logic;

namespace Gui
{
    public class GroupMapBonusHint: CommonHintForm
    {
        public GroupMapBonusHint(): base()
        {

        }

        public void Init(List<RegionBonusData> data)
        {
            string text = string.Empty;
            // Null entries are skipped. Consecutive bonus texts are separated by two breaks, and
            // none comes before the first. An empty list still adds one empty text line.
            foreach (RegionBonusData bonus in data)
            {
                if (bonus != null)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += FormattedText.BrMulty(2);
                    }
                    text += bonus.buildHintText();
                }
            }
            addText(text, Graphics.HorzAlign.Left, Color.black, 12, false);
        }

    }
}
