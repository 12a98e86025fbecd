/*
 * Displays one color choice of an equipment type on top of the base item display. It marks the
 * worn entry as equipped and a bought one as purchased; any other entry shows its price and, when
 * discounted, the discount percentage.
 */
namespace Gui
{
    public class ColorItemWidget : EquipItemWidget
    {
        [BindWidget("price")] protected TextWidget _textPrice = null;
        [BindWidget("price_discount")] protected TextWidget _textDiscount = null;
        [BindWidget("price_place")] protected ImageWidget _pricePlace = null;
        [BindWidget("purchased")] protected ImageWidget _purchased = null;
        [BindWidget("equiped")] protected ImageWidget _equiped = null;

        protected override void _ConstructHierarchy()
        {
            ApplyProto("ColorItemWidget");
        }

        public override void Init(ScrollableItemData data, bool fullShow)
        {
            base.Init(data, fullShow);

            EquipItemData equipItemData = data as EquipItemData;
            if (equipItemData == null)
                return;

            // The worn state takes precedence over purchased, so a worn entry never shows the
            // purchased mark.
            if (equipItemData.current)
            {
                _textPrice.Visible = false;
                _pricePlace.Visible = false;

                _discount.Visible = false;
                _textDiscount.Visible = false;

                _purchased.Visible = false;
                _equiped.Visible = true;
            }
            else if (equipItemData.purchased)
            {
                _textPrice.Visible = false;
                _pricePlace.Visible = false;

                _discount.Visible = false;
                _textDiscount.Visible = false;

                _purchased.Visible = true;
                _equiped.Visible = false;
            }
            else
            {
                string priceText = string.Empty;
                // Only one currency is shown, chosen as reals, then stars, then money; all zero
                // leaves the price text empty.
                if (equipItemData.equip.reals != 0)
                    priceText = Logic.GameRender.FormatAsMoney(equipItemData.equip.reals, 9) + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.RUBY, Logic.GameRender.IconSize.MEDIUM);
                else if (equipItemData.equip.stars != 0)
                    priceText = Logic.GameRender.FormatAsMoney(equipItemData.equip.stars, 9) + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.STARS, Logic.GameRender.IconSize.MEDIUM);
                else if (equipItemData.equip.money != 0)
                    priceText = Logic.GameRender.FormatAsMoney(equipItemData.equip.money, 9) + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM);

                if (equipItemData.discount)
                {
                    // A discounted price is recolored, and its label reads, for a discount of 20,
                    // "-20%".
                    priceText = FormattedText.getColored(priceText, 0x00ff00);
                    _textDiscount.Text = "-" + equipItemData.equip.discount.ToString() + "%";
                }

                _textPrice.Visible = true;
                _textPrice.Text = priceText;
                _pricePlace.Visible = true;

                _textDiscount.Visible = equipItemData.discount;

                _purchased.Visible = false;
                _equiped.Visible = false;
            }
        }
    }
}
