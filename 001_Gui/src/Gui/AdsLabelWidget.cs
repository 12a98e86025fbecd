/*
 * A tappable label that shows one currency amount followed by that currency's icon. When tapped,
 * it opens a currency hint for the same currency. The hint reads the balance from GameData.hero at
 * tap time, not the value passed to setLabel. Until setLabel is called, the currency type stays
 * WARPOINT.
 */
using static GameCore;

namespace Gui
{
    [TypeName("ads_label")]
    public class AdsLabelWidget : TouchAreaWidget
    {
        [BindWidget("label")]
        private TextWidget _label;

        Logic.GameRender.CurrencyType _adsType = Logic.GameRender.CurrencyType.WARPOINT;

        public AdsLabelWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Studio/AdsLabelWidget");
        }

        public void setLabel(int val, Logic.GameRender.CurrencyType adsType)
        {
            _adsType = adsType;
            _label.Text = Logic.GameRender.FormatAsMoney(val, 6) + Logic.GameRender.GetCurrencyIcon(adsType, Logic.GameRender.IconSize.BIG);
            // The widget takes its size from the label, so it grows or shrinks with the formatted
            // amount and icon.
            Size = _label.GetActualSize();
        }

        protected override void _HandleTap()
        {
            base._HandleTap();

            // Any currency type other than these four falls through to default and shows no hint.
            switch(_adsType)
            {
                case Logic.GameRender.CurrencyType.WARPOINT:
                    Logic.HintHelper.showCurrencyHint(_adsType, Logic.GameData.hero.wcoins, this);
                    break;
                case Logic.GameRender.CurrencyType.ADS1:
                    Logic.HintHelper.showCurrencyHint(_adsType, Logic.GameData.hero.ads1, this);
                    break;
                case Logic.GameRender.CurrencyType.ADS2:
                    Logic.HintHelper.showCurrencyHint(_adsType, Logic.GameData.hero.ads2, this);
                    break;
                case Logic.GameRender.CurrencyType.ADS3:
                    Logic.HintHelper.showCurrencyHint(_adsType, Logic.GameData.hero.ads3, this);
                    break;
                default:
                    break;
            }
        }
    }
}
