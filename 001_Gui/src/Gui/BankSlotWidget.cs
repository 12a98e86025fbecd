/*
 * Displays one bank offer and starts its purchase. Init takes only BankItemData; it stores the
 * prototype and fills the labels: bonus text, rubins count, a dollar price, and a players'-choice
 * marker. On iOS devices the price is replaced by the store's formatted price when the product is
 * known. The buy button looks up the in-app record by shortName and passes its storeId to the iOS
 * or Android billing call.
 */
using UnityEngine;
using Logic;

namespace Gui
{
  [TypeName("bank_slot")]
  public sealed class BankSlotWidget : ScrollableItemWidget
  {
    private BankItemProto _billingData;

    [BindWidget("button_buy")]
    private ButtonWidget _butttonBuy;

    [BindWidget("label_bonus")]
    private TextWidget _labelBonus;

    [BindWidget("label_rubins")]
    private TextWidget _labelRubins;

    [BindWidget("label_social")]
    private TextWidget _labelReals;

    [BindWidget("image_choise")]
    private ImageWidget _imageChoise;

    [BindWidget("label_choise")]
    private TextWidget _labelChoise;

    public BankSlotWidget()
    {
      _wantTouches = true;
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("BankSlotWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      _butttonBuy.pressed += this._OnButtonBuyPressed;
    }

    public override void Init(ScrollableItemData data, bool fullShow)
    {
      base.Init(data, fullShow);

      // Data of any other type leaves the slot's previous labels and prototype untouched.
      BankItemData plan = data as BankItemData;
      
      if(plan != null)
        _setData(plan.BillingData);
    }

    void _setData(BankItemProto plan)
    {
      _billingData = plan;
      _UpdateData();
    }

    void _UpdateData()
    {
      if(_billingData != null)
      {
        // A positive bonus is formatted into the social plan text; zero or less uses the no-bonus
        // text.
        if(_billingData.bonus > 0)
          _labelBonus.Text = Common.TextManager.Singleton.ParseAndFormat("BANK_PLAN_TEXT_SOCIAL", _billingData.bonus);
        else
          _labelBonus.Text = Common.TextManager.Singleton.GetText("BANK_PLAN_TEXT_SOCIAL_NO_BONUS");

        _labelRubins.Text = _billingData.rubins.ToString();
        // The fixed en-US culture gives a dollar format whatever the device locale, so 5 becomes
        // "$5.00".
        _labelReals.Text = _billingData.reals.ToString("C", new System.Globalization.CultureInfo("en-US"));

        if(Config.Platform.iOS_Device)
        {
          InAppItemProto proto = GameData.getInAppItem(_billingData.shortName);
          if(proto != null)
          {
            Tablets.Billing.Apple.ProductModel product = Tablets.Billing.Apple.StoreHandler.GetProduct(proto.storeId);
            if(product != null)
              _labelReals.Text = product.formattedPrice;
          }
        }

        _imageChoise.Visible = _billingData.playersChoice;
        _labelChoise.Visible = _billingData.playersChoice;
      }
    }

    void _OnButtonBuyPressed(ButtonWidget button)
    {
      if(_billingData != null)
      {
        InAppItemProto item = GameData.getInAppItem(_billingData.shortName);
        if(item == null)
        {
          Log.e("Couldn't find InApp data for shortName {0}", _billingData.shortName);
          return;
        }

        Log.i("Billing data: storeId = " + item.storeId + " reals = " + _billingData.reals + " rubins + bonus = " + _billingData.rubins + " + " + _billingData.bonus);

        // In the editor the currency is granted directly by a cheat carrying rubins plus bonus, so
        // 100 + 20 sends "givereals 120". The start event below still fires.
        if(Config.Platform.Editor)
          CheatHandler.SendCheat("givereals " + (_billingData.rubins + _billingData.bonus).ToString());

        Statistics.GlobalLogEvent.fireEvent("purchaseRealStart", Statistics.FlurryStatistics.makeParamList("itemId", _billingData.shortName));

        if(Config.Platform.iOS)
        {
          Log.i("Start purchase {0}", item.storeId);
          Tablets.Billing.Apple.StoreManager.BuyProduct(item.storeId);
        }
        else if(Config.Platform.Android)
          Tablets.Billing.GooglePlay.GoogleIABManager.launchPurchaseFlow(item.storeId, string.Format("{{\"account_id\":{0}}}", GameData.hero.id));
      }
      else
      {
        // With no prototype set, the press is logged and a failed-purchase event is sent with an
        // empty item id.
        Log.e("_billingData is NULL!");
        Statistics.GlobalLogEvent.fireEvent("purchaseRealFailed", Statistics.FlurryStatistics.makeParamList("itemId", string.Empty));
      }
    }

    public override void OnSelect()
    {}
  }
}
