/*
 * Tooltip for a currency. Its texts are chosen by the "ads" hint parameter: keys
 * HINT_<ads>_HEADER, _TEXT and _DESC give a bold header, a body and an optional grey description.
 * With no parameter, ADS1 is used, giving keys such as HINT_ADS1_HEADER.
 */
using Common;
using UnityEngine;
using Logic;

namespace Gui
{
    public class CurrencyHintForm: CommonHintForm
    {
        private const string DEFAULT_ADS = "ADS1";

        public CurrencyHintForm(): base()
        {
            // Narrows the hint from the CommonHintForm default of 600 to 500.
            SetWidthLimit(500);
        }

        public void Init(HeroData data)
        {
            // A missing or empty "ads" parameter falls back to DEFAULT_ADS.
            string ads = _checkHintParam<string>(HintParams.ADS_PARAM);
            if (string.IsNullOrEmpty(ads))
            {
                ads = DEFAULT_ADS;
            }

            // Header placeholders are resolved by Common.Strings.ParseCaseContext through
            // _OnAdsContext.
            string text = TextManager.Singleton.ParseAndFormat("HINT_" + ads + "_HEADER", _OnAdsContext);
            addText(text, Graphics.HorzAlign.Center, Color.black, 12, true);
            addSpace(10);

            string adsText = TextManager.Singleton.ParseAndFormat("HINT_" + ads + "_TEXT");
            addText(adsText, Graphics.HorzAlign.Left, Color.black, 12, false);

            string desc = TextManager.Singleton.ParseAndFormat("HINT_" + ads + "_DESC");
            // The description and its separator are only added when TextManager reports that the
            // _DESC key exists, so texts without a description show just the header and body.
            if (TextManager.Singleton.IsText("HINT_" + ads + "_DESC"))
            { 
                HintHelper.addLineSpacer(this);
                addText(FormattedText.getColored(desc, HintHelper.GRAY_COLOR), Graphics.HorzAlign.Left, Color.black, 12, false);
            }
        }

        private static void _OnAdsContext(string name, ref string value, ref bool result)
        {
            Common.Strings.ParseCaseContext(name, ref value, ref result);
        }
    }
}
