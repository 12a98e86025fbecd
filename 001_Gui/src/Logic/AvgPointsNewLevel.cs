/*
 * Renders a notice that a points level was reached by bolding the bound level number l and
 * inserting it into a localized template; no items or images come with it.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class AvgPointsNewLevel : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int l;
        
        public AvgPointsNewLevel()
        {
        }

        public string buildMsg()
        {
            return TextManager.Singleton.ParseAndFormat("MAIL_OTHER_NEW_POINTS_LEVEL", FormattedText.getBold(l.ToString()));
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
