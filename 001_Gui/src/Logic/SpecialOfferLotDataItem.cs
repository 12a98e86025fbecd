/*
 * Models a special-offer lot that sells one catalog item for in-game currencies at a discount.
 * _parseElement resolves the d element's item id to a prototype, _applyDiscount scales each of the
 * prototype's positive prices by the base discountSize, and GetPrice, GetCustomPrice and the np
 * context key all show that discounted price while op shows the undiscounted one. Rewards,
 * descriptions and the purchase request follow the same prototype, with club prototypes handled
 * apart.
 */
namespace Logic
{
    using Common;
    using LitJson;
    using System;
    using System.Collections.Generic;

    public class SpecialOfferLotDataItem : SpecialOfferLotDataBase
    {
        private ItemProto _itemProto;

        public SpecialOfferLotDataItem()
        {
            this._lotType = SpecialOfferLotType.Item;
        }

        public override string GetDefaultDescription()
        {
            // Club account prototypes describe their duration; other prototypes use their name
            // parsed through TextManager; with no prototype the base text is used.
            if ((this._itemProto is ClubItemProto) && (this._itemProto as ClubItemProto).isAccount())
            {
                return TextHelper.MakeClubAccountDurationText((this._itemProto as ClubItemProto).value, 0, true, false, 0, 0, true, false, 0, false);
            }
            if (this._itemProto != null)
            {
                return TextManager.Singleton.ParseAndFormat(this._itemProto.name);
            }
            return base.GetDefaultDescription();
        }

        /// <summary>
        /// The null check is on proto while the body reads _itemProto; the only caller passes
        /// _itemProto, so they are the same object. Each currency with a positive base price gets
        /// (100 - discountSize) percent of it, truncated by the int cast; the others keep
        /// CustomPrice defaults. Example: cost 99 with discountSize 15 gives 85*99/100.0 = 84.15,
        /// so money is 84.
        /// </summary>
        private CustomPrice _applyDiscount(ItemProto proto)
        {
            CustomPrice price = new CustomPrice();
            if (proto != null)
            {
                double num;
                if (this._itemProto.cost > 0)
                {
                    // The multiplication is done in int arithmetic before dividing by 100.0, so
                    // only the final division produces a fraction.
                    num = ((100 - base.discountSize) * this._itemProto.cost) / 100.0;
                    price.money = (int) num;
                }
                if (this._itemProto.stars > 0)
                {
                    num = ((100 - base.discountSize) * this._itemProto.stars) / 100.0;
                    price.stars = (int) num;
                }
                if (this._itemProto.reals > 0)
                {
                    num = ((100 - base.discountSize) * this._itemProto.reals) / 100.0;
                    price.reals = (int) num;
                }
                if (this._itemProto.ads1 > 0)
                {
                    num = ((100 - base.discountSize) * this._itemProto.ads1) / 100.0;
                    price.ads1 = (int) num;
                }
                if (this._itemProto.ads2 > 0)
                {
                    num = ((100 - base.discountSize) * this._itemProto.ads2) / 100.0;
                    price.ads2 = (int) num;
                }
                if (this._itemProto.ads3 > 0)
                {
                    num = ((100 - base.discountSize) * this._itemProto.ads3) / 100.0;
                    price.ads3 = (int) num;
                }
            }
            return price;
        }

        public override CustomPrice GetCustomPrice()
        {
            return this._applyDiscount(this._itemProto);
        }

        public override int GetCount()
        {
            return 1;
        }

        public override ItemProto GetItemProto()
        {
            return this._itemProto;
        }

        public override string GetPrice()
        {
            // Renders the discounted CustomPrice, not the prototype's own price.
            return GameRender.BuildItemPrice(this.GetCustomPrice(), null, GameRender.IconSize.MEDIUM);
        }

        public override string GetShortHint()
        {
            if (this._itemProto != null)
            {
                string hints = this._itemProto.shortHint;
                // Uses shortHint, where the in-app lot uses desc.
                return TextManager.Singleton.ParseAndFormat(hints);
            }
            return base.GetShortHint();
        }

        public override RewardData GetRewardData()
        {
            RewardData reward = new RewardData();
            if (this._itemProto != null)
            {
                // Club prototypes give an empty reward with no items list; others give one item of
                // the prototype with countDelta 1.
                if (this._itemProto is ClubItemProto)
                {
                    return reward;
                }
                reward.items = new List<Logic.ProtocolModels.ItemProtocolModel>();
                Logic.ProtocolModels.ItemProtocolModel model = new Logic.ProtocolModels.ItemProtocolModel();
                reward.items.Add(model);
                model.protoId = this._itemProto.id;
                model.countDelta = 1;
            }
            return reward;
        }

        public override void OnContextParams(string key, ref string value, ref bool result)
        {
            result = false;
            switch (key)
            {
                // op renders the prototype's undiscounted price and np the discounted one via
                // GetPrice; val is filled only for club prototypes. Each key sets result true,
                // with an empty string when data is missing.
                case "op":
                    value = string.Empty;
                    if (this._itemProto != null)
                    {
                        value = GameRender.BuildItemPrice(this._itemProto, null, GameRender.IconSize.MEDIUM);
                    }
                    result = true;
                    break;

                case "np":
                    value = string.Empty;
                    if (this._itemProto != null)
                    {
                        value = this.GetPrice();
                    }
                    result = true;
                    break;

                case "val":
                    value = string.Empty;
                    if (this._itemProto is ClubItemProto)
                    {
                        ClubItemProto proto = this._itemProto as ClubItemProto;
                        if (proto != null)
                        {
                            value = TextHelper.MakeClupAccountDurationText(proto.value);
                        }
                    }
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
                    if ((object) data != null)
                    {
                        // A missing item key looks up prototype id 0; each parse replaces the
                        // prototype, and a d value that doesn't yield JSON passes to the base
                        // parser.
                        int itemProtoId = !data.Contains("item") ? 0 : data["item"].GetInt();
                        ItemProto proto = GameData.getItemProto(itemProtoId);
                        this._itemProto = proto;
                        return true;
                    }
                }
            }
            return base._parseElement(fieldName, fieldValue);
        }

        protected override AbstractData _GetQueryRequest()
        {
            // Without a prototype null is returned; club purchases send the lot id as itemId,
            // other items send the prototype id with offer and lot ids.
            if (this._itemProto == null)
            {
                return null;
            }
            if (this._itemProto is ClubItemProto)
            {
                return new Logic.ProtocolModels.ClubBuyRequestProtocolModel { itemId = new int?(this.lotId), specialOfferId = new int?(base.OfferId) };
            }
            return new Logic.ProtocolModels.ShopBuyRequestProtocolModel { itemPrototypeId = this._itemProto.id, specialOfferId = new int?(base.OfferId), specialOfferLotId = new int?(this.lotId) };
        }
    }
}
