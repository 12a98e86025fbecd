/*
 * Lists the club account periods for sale on a group of tagged buttons and tracks which one the
 * player picked. FullUpdate walks GameData.accountsShopData and writes a period label onto buttons
 * tagged ButtonTime1, ButtonTime2 and so on. It advances only for items whose proto is a paid
 * account. A button press parses its tag into _currState, shows the choice marker only for the
 * third button, and refreshes the bonus and description labels through _InitTexts.
 * GetCurrentAccountItem maps _currState back to a shop item with the same paid-account filter, so
 * both sides agree on positions.
 */
using System;
using Gui;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
    [TypeName("tab_buy_vip")]
    public sealed class TabBuyWidget : Widget
    {
        [BindWidget("tab_btns")]
        private ButtonGroupWidget _accountBtns;

        [BindWidget("choice")]
        private Widget _choiseWidget;

        [BindWidget("label_bonus")] private TextWidget _bonusLabel;
        [BindWidget("label_text")] private TextWidget _textLabel;

        /// <summary>
        /// Member names double as button tags, and the numeric value is the position among paid
        /// account items; -1 matches no item.
        /// </summary>
        enum TimeButtonsStates
        {
            NO_PRESSED_BUTTON = -1,
            ButtonTime1 = 0,
            ButtonTime2, 
            ButtonTime3,
            ButtonTime4,
            ButtonTime5,
        }

        /// <summary>
        /// The third button is preselected, so _InitTexts runs for it during FullUpdate before any
        /// press.
        /// </summary>
        TimeButtonsStates _currState = TimeButtonsStates.ButtonTime3;


        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TabBuyWidget");
        }
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            foreach (var button in _accountBtns.ChildList)
            {
                var btn = button as ButtonWidget;
                if(btn != null)
                    btn.pressed += _OnTabPress;
            }
        }

        public void FullUpdate()
        {
            // Returns quietly when no shop list has arrived yet.
            if (GameData.accountsShopData == null)
                return;

            var i = TimeButtonsStates.ButtonTime1;
            foreach (ShopData item in GameData.accountsShopData)
            {
                // The lookup uses the current enum name, so items past the last tagged button find
                // no button and leave i unchanged.
                ButtonWidget btn = _GetChildByTag(_accountBtns, i.ToString()) as ButtonWidget;
                if (btn != null)
                {
                    ClubItemProto cip = GameData.getItemProto(item.id) as ClubItemProto;
                    if (cip != null)
                    {
                        // Items that are not accounts or cost no reals are skipped and do not take
                        // a button.
                        if (cip.isAccount() && cip.reals > 0)
                        {
                            
                            // Above 300 days the label is in years, e.g. 730 gives 2; from 30 days
                            // it is in months, e.g. 90 gives 3; shorter periods show the day count
                            // itself.
                            if (cip.value > 300)
                            {
                                var val = System.Convert.ToInt32(cip.value / 365);
                                
                                btn.Text = val + "<br><font=tahoma_regular_10_border_smooth><color=000000>" +TextHelper.GetYearCountLabel(val)+"</color></font>";
                            }
                            else if (cip.value >= 30)
                            {
                                var val = System.Convert.ToInt32(cip.value / 30);
                              
                                btn.Text = val + "<br><font=tahoma_regular_10_border_smooth><color=000000>" + TextHelper.GetMonthCountLabel(val) + "</color></font>";;
                            }
                            else
                            {
                                btn.Text = cip.value + "<br><font=tahoma_regular_10_border_smooth><color=000000>" + TextHelper.GetDaysCountLabel(cip.value) + "</color></font>";;
                            }
                        
                            // When the third button is labelled, the description labels are filled
                            // for the current selection.
                            if(i == TimeButtonsStates.ButtonTime3)
                                _InitTexts();

                            i++;
                        }
                    }
                }
            }
        }

        public ShopData GetCurrentAccountItem()
        {
            // Indices outside the list range, including NO_PRESSED_BUTTON, give null.
            var ind = _currState;

            // The selected index counts only paid account items, the same way buttons were filled.
            if (GameData.accountsShopData != null && (int)ind < GameData.accountsShopData.Count && (int)ind >= 0)
            {
                var n = 0;
                foreach (ShopData item in GameData.accountsShopData)
                {
                    ClubItemProto cip = GameData.getItemProto(item.id) as ClubItemProto;
                    // n advances only for qualifying items, and the post-increment compares before
                    // advancing, so the first paid account matches index 0.
                    if (cip != null && cip.isAccount() && cip.reals > 0 && n++ == (int)ind)
                        return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when nothing is selected or the item's proto is not a ClubItemProto.
        /// </summary>
        public ClubItemProto GetCurrentAccountProto()
        {
            var item = GetCurrentAccountItem();
            if (item != null)
                return GetCurrentAccountItem().proto as ClubItemProto;

            return null;
        }

        /// <summary>
        /// Only direct children are searched; the first match wins, and null comes back when no
        /// child has the tag.
        /// </summary>
        private Widget _GetChildByTag(Widget w, string tag)
        {
            foreach (Widget child in w.ChildList)
            {
                if(child.Tag == tag)
                    return child;
            }
            return null;
        }

        private void _OnTabPress(ButtonWidget w)
        {
            if (_choiseWidget != null)
            {
                // The choice widget is shown for the third button only; any other press hides it.
                _choiseWidget.Visible = (w.Tag == TimeButtonsStates.ButtonTime3.ToString());
            }

            // Parsing ignores case and throws if a button tag is not one of the enum names.
            var val = (TimeButtonsStates)Enum.Parse(typeof (TimeButtonsStates), w.Tag, true);
            _currState = val;

            _InitTexts();
        }

        private void _InitTexts()
        {
            var item = GetCurrentAccountItem();
            var proto = GetCurrentAccountProto();

            // Leaves the labels as they were when the selection has no item.
            if (item == null || proto == null)
                return;

            int  bonus = item.bonus;

            // A positive bonus is shown as formatted money with the large currency icon; zero or
            // less shows the no-bonus text.
            if (bonus > 0)
            {
                _bonusLabel.Text = TextManager.Singleton.ParseAndFormat("CLUB_ACCOUNT_BONUS", GameRender.FormatAsMoney(bonus, 9))
                                   + " "
                                   + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.BIG);
            }
            else
            {
                _bonusLabel.Text = TextManager.Singleton.ParseAndFormat("CLUB_ACCOUNT_NO_BONUS");
            }

            string comparisonText;
            string valueStr;

            
            // Here a year needs 365 days and months start at 31, so 360 days reads as 12 months
            // and 30 days stays 30 days, unlike the button labels.
            if (proto.value >= 365)
            {
                var val = System.Convert.ToInt32(proto.value / 365);
                
                valueStr = val.ToString();
                comparisonText = TextHelper.GetYearCountLabel(val);
            }
            else if (proto.value >= 31)
            {
                var val = System.Convert.ToInt32(proto.value / 30);
                
                valueStr = val.ToString();
                comparisonText = TextHelper.GetMonthCountLabel(val);
            }
            else
            {
                valueStr = proto.value.ToString();
                comparisonText = TextHelper.GetDaysCountLabel(proto.value);
            }

            // The period and the price fill the two arguments of the CLUB_BUY_PERIOD_TEXT
            // template, each wrapped in the bold font.
            string price = GameRender.BuildItemPrice(item, null, GameRender.IconSize.BIG);
            valueStr = "<font=tahoma_bold_16_smooth>" + valueStr + "</font> " + comparisonText;
            _textLabel.Text = TextManager.Singleton.ParseAndFormat("CLUB_BUY_PERIOD_TEXT", valueStr, "<font=tahoma_bold_16_smooth>" + price + "</font>");
        }
    }
}
