/*
 * Models a special-offer lot that trades an amount of one balance currency for another.
 * _parseElement turns the d element's JSON text into a LotExchangerData, and the pricing, reward,
 * count and text overrides then read from it: the price is charged in the source currency and the
 * reward paid in the destination currency. Until d has been parsed most overrides fall back to the
 * base class. The purchase request carries only the offer and lot ids.
 */
namespace Logic
{
    using Common;
    using LitJson;

    public class SpecialOfferLotDataExchanger : SpecialOfferLotDataBase
    {
        /// <summary>
        /// Null until a d element parses to JSON; each later successful parse replaces it with a
        /// new instance.
        /// </summary>
        private LotExchangerData _exchangerData;

        public SpecialOfferLotDataExchanger()
        {
            this._lotType = SpecialOfferLotType.Exchanger;
        }

        /// <summary>
        /// Puts SrcCount into the field matching the source currency; for any currency other than
        /// Money, Reals or Stars, or with no data, the price stays at CustomPrice defaults.
        /// </summary>
        public override CustomPrice GetCustomPrice()
        {
            CustomPrice price = new CustomPrice();
            if (this._exchangerData != null)
            {
                switch (this._exchangerData.SrcCurrency)
                {
                    case SpecialOfferData.SpecialOfferBalanceType.Money:
                        price.money = this._exchangerData.SrcCount;
                        break;

                    case SpecialOfferData.SpecialOfferBalanceType.Reals:
                        price.reals = this._exchangerData.SrcCount;
                        break;

                    case SpecialOfferData.SpecialOfferBalanceType.Stars:
                        price.stars = this._exchangerData.SrcCount;
                        break;
                }
            }
            return price;
        }

        public override string GetDefaultDescription()
        {
            if (this._exchangerData != null)
            {
                return this._exchangerData.DstCount.ToString();
            }
            return base.GetDefaultDescription();
        }

        public override int GetOldCount()
        {
            if (this._exchangerData != null)
            {
                return this._exchangerData.OldDstCount;
            }
            return base.GetOldCount();
        }

        /// <summary>
        /// Reads _exchangerData directly, so it expects a parsed d element; the text is the source
        /// count followed by the medium icon of the source currency.
        /// </summary>
        public override string GetPrice()
        {
            return (this._exchangerData.SrcCount.ToString() + GameRender.GetCurrencyIcon(SpecialOfferData.BallanceTypeToCurrencyType(this._exchangerData.SrcCurrency), GameRender.IconSize.MEDIUM, true));
        }

        protected override AbstractData _GetQueryRequest()
        {
            // No amounts or currencies are sent, only the offer id from the base and this lot's
            // id.
            return new Logic.ProtocolModels.SpecialOfferExchangeRequestProtocolModel { specialOfferId = base.OfferId, specialOfferLotId = this.lotId };
        }

        public override int GetCount()
        {
            if (this._exchangerData != null)
            {
                return this._exchangerData.DstCount;
            }
            return base.GetCount();
        }

        /// <summary>
        /// Example: 100 Reals at rate 50 into Money give price.reals 100 here and reward money
        /// 5000; a destination currency outside the three listed leaves the reward empty.
        /// </summary>
        public override RewardData GetRewardData()
        {
            RewardData data = new RewardData();
            if (this._exchangerData != null)
            {
                switch (this._exchangerData.DstCurrency)
                {
                    case SpecialOfferData.SpecialOfferBalanceType.Money:
                        data.money = this._exchangerData.DstCount;
                        break;

                    case SpecialOfferData.SpecialOfferBalanceType.Reals:
                        data.reals = this._exchangerData.DstCount;
                        break;

                    case SpecialOfferData.SpecialOfferBalanceType.Stars:
                        data.stars = this._exchangerData.DstCount;
                        break;
                }
            }
            return data;
        }

        /// <summary>
        /// Each listed key sets result true even with no parsed data, in which case the image and
        /// source-count keys yield an empty string; dc_cnt and old_dc_cnt go through GetCount and
        /// GetOldCount, so they fall back to base values instead. Unknown keys reach the base with
        /// result already reset to false.
        /// </summary>
        public override void OnContextParams(string key, ref string value, ref bool result)
        {
            result = false;
            switch (key)
            {
                case "sc_img":
                    value = string.Empty;
                    if (this._exchangerData != null)
                    {
                        value = GameRender.GetCurrencyIcon(SpecialOfferData.BallanceTypeToCurrencyType(this._exchangerData.SrcCurrency), GameRender.IconSize.MEDIUM, true);
                    }
                    result = true;
                    break;

                case "dc_img":
                    value = string.Empty;
                    if (this._exchangerData != null)
                    {
                        value = GameRender.GetCurrencyIcon(SpecialOfferData.BallanceTypeToCurrencyType(this._exchangerData.DstCurrency), GameRender.IconSize.MEDIUM, true);
                    }
                    result = true;
                    break;

                case "sc_cnt":
                    value = string.Empty;
                    if (this._exchangerData != null)
                    {
                        value = this._exchangerData.SrcCount.ToString();
                    }
                    result = true;
                    break;

                case "dc_cnt":
                    value = this.GetCount().ToString();
                    result = true;
                    break;

                case "old_dc_cnt":
                    value = this.GetOldCount().ToString();
                    result = true;
                    break;

                default:
                    base.OnContextParams(key, ref value, ref result);
                    break;
            }
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if ((fieldName == "d") && (fieldValue != null))
            {
                string jsonText = fieldValue.ToString();
                if (!string.IsNullOrEmpty(jsonText))
                {
                    JsonData data = JsonExtention.getJsonData(jsonText);
                    // A null result falls through to the base parser and leaves any existing
                    // exchanger data untouched.
                    if ((object) data != null)
                    {
                        this._exchangerData = new LotExchangerData();
                        this._exchangerData.Create(data);
                        return true;
                    }
                }
            }
            return base._parseElement(fieldName, fieldValue);
        }
    }
}
