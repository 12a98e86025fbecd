/*
 * Shows one prize icon on the concert results screen, either for a nomination or for the grand
 * prize. Each SetData overload stores its argument and clears the other kind of data, then sets
 * the icon path. A tap on the touch area opens a CommonHintForm at the widget's screen position,
 * listing the prize name and its money, stars and, for the grand prize, item.
 */
using Logic;

namespace Gui
{
    [TypeName("concert_nomination_widget")]
    public class ConcertNominationWidget : Widget
    {
        [BindWidget("image_prize")]
        private Gui.ImageWidget _imgPrize;
        [BindWidget("touch_area")]
        private Gui.TouchAreaWidget _touchArea;

        /// <summary>
        /// The public SetData overloads keep at most one of these two fields non-null.
        /// </summary>
        private Logic.ConcertNominationData _nominationData;
        private Logic.GrandPrizeData _grandPrizeData;

        public ConcertNominationWidget() : base()
        {
            
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Concerts/ConcertNominationWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // _LongTouchHandler is subscribed to the tapped event.
            _touchArea.tapped += _LongTouchHandler;
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }

        public void SetData(Logic.ConcertNominationData data)
        {
            _SetData(data, null);
        }

        public void SetData(Logic.GrandPrizeData data)
        {
            _SetData(null, data);
        }

        private void _SetData(Logic.ConcertNominationData ndata, Logic.GrandPrizeData gpdata)
        {
            this._nominationData = ndata;
            this._grandPrizeData = gpdata;

            // If both fields are null, the image keeps whatever id it had before.
            if (this._nominationData != null)
            {
                // The icon file name comes from the nomination's resId, so each nomination id
                // needs a matching texture under icon_prizes.
                _imgPrize.ImageId =
                    "textures/ConcertsResultsForm/icon_prizes/" +
                    Logic.GameData.getNomination(this._nominationData.id).resId;
            }
            else if (this._grandPrizeData != null)
            {
                _imgPrize.ImageId =
                    "textures/ConcertsResultsForm/icon_prizes/grandprix";
            }
        }

        /// <summary>
        /// Does nothing when no data was set. The nomination hint gets a 600 width limit, but the
        /// grand prize hint gets none. Rewards are joined with " | ", and the grand prize item is
        /// appended after " , ".
        /// </summary>
        private void _LongTouchHandler(TouchAreaWidget w)
        {
            if (this._nominationData != null)
            {
                CommonHintForm hint = Spawn<CommonHintForm>();
                hint.SetWidthLimit(600);

                string name = Logic.GameData.getNomination(this._nominationData.id).name;
                hint.addText(Common.TextManager.Singleton.GetText(name),
                    Graphics.HorzAlign.Left,
                    UnityEngine.Color.black, 10, true);

                string text = string.Empty;
                if (this._nominationData.money > 0)
                    text += this._nominationData.money + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM);
                if (this._nominationData.stars > 0)
                {
                    if (text.Length > 0)
                        text += " | ";
                    text += this._nominationData.stars + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.STARS, Logic.GameRender.IconSize.MEDIUM);
                }

                // If both money and stars are zero, an empty line is still added under the name.
                hint.addText(text, Graphics.HorzAlign.Left);
                hint.SetHintedPos(this.ScreenPos);
            }
            else if (this._grandPrizeData != null)
            {
                CommonHintForm hint = Spawn<CommonHintForm>();
                hint.addText(Common.TextManager.Singleton.GetText("CONCERTS_GRAND_PRIZE_NAME"),
                    Graphics.HorzAlign.Left,
                    UnityEngine.Color.black, 10, true);

                string text = string.Empty;
                if (this._grandPrizeData.money > 0)
                    text += this._grandPrizeData.money + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM);
                if (this._grandPrizeData.stars > 0)
                {
                    if (text.Length > 0)
                        text += " | ";
                    text += this._grandPrizeData.stars + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.STARS, Logic.GameRender.IconSize.MEDIUM);
                }
                // itm is an item proto id, with 0 meaning no item; the item shows as an icon
                // without its name.
                if (this._grandPrizeData.itm != 0)
                {
                    if (text.Length > 0)
                        text += " , ";
                    var iProto = Logic.GameData.getItemProto(_grandPrizeData.itm);
                    text += Logic.GameRender.GetItemIcon(iProto, Logic.GameRender.IconSize.MEDIUM);
                }

                hint.addText(text, Graphics.HorzAlign.Left);
                hint.SetHintedPos(this.ScreenPos);
            }
        }
    }
}
