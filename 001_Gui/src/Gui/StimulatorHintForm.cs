/*
 * Builds the parameter section of a stimulator item hint from its prototype: a toxicity rating
 * line and a duration line. Items whose prototype is not a StimProto get an empty section.
 */
using System;
using Common;
using Logic;

namespace Gui
{
	public class StimulatorHintForm : ItemHintForm
	{
		
		private const int TOXIC_LOW = 30;
		private const int TOXIC_MEDIUM = 50;
		private const int TOXIC_HIGH = 100;
		
		public StimulatorHintForm()
		: base()
		{
		}
		
		protected override string _makeParamsText(ItemProto proto, Item item)
		{
			var result = String.Empty;
			Logic.StimProto stimProto = proto as Logic.StimProto;
			if (stimProto != null)
			{
				// The rating uses the integer average of toxicMin and toxicMax, e.g. 20 and 45
				// give 32. That is at least 30 and below 50, so it is rated medium. An average of
				// 0 or less omits the toxicity line.
				var healthToxin = (stimProto.toxicMax + stimProto.toxicMin) / 2;
				if (healthToxin > 0)
				{
					string toxinLevelStr = String.Empty; 
					if (healthToxin < TOXIC_LOW)
					{
						toxinLevelStr = TextManager.Singleton.ParseAndFormat("HINT_BUFF_TOXIC_LOW");
					}
					else if (healthToxin < TOXIC_MEDIUM)
					{
						toxinLevelStr = TextManager.Singleton.ParseAndFormat("HINT_BUFF_TOXIC_MEDIUM");
					}
					else
					{
						toxinLevelStr = TextManager.Singleton.ParseAndFormat("HINT_BUFF_TOXIC_HIGH");
					}
					result = TextManager.Singleton.ParseAndFormat("HINT_BUFF_TOXIC", toxinLevelStr) + "<br>";
				}
				// The duration is in seconds and is converted to milliseconds. Seconds are shown
				// unless it is a whole number of hours, e.g. 7200 hides them and 5400 shows them.
				bool showSeconds = (stimProto.duration % 3600) != 0;
				string durationLeft = TextHelper.MakeTimeDiff(TimeSpan.FromMilliseconds(stimProto.duration * 1000d), showSeconds, false);							
				result += TextManager.Singleton.ParseAndFormat("HINT_BUFF_DURATION", durationLeft);
			}				
			return result;
		}
	}
}
