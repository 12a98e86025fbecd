using Logic;

namespace Gui
{
	/// <summary>
	/// One lot of a special offer: what it gives, its price and the button to buy it; the
	/// button is off once the offer's counter no longer covers the lot.
	/// </summary>
	[TypeName("special_offer_lot")]
	public class SpecialOfferLotWidget : AnchorWidget
	{
		[BindWidget("label_desc")]
		private HintedTextWidget _desc;

		[BindWidget("label_price")]
		private TextWidget _price;

		[BindWidget("button_buy")]
		private ButtonWidget _buyButton;

		private SpecialOfferLotDataBase _lot;

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("SpecialOfferLotWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_buyButton != null)
				_buyButton.pressed += _OnBuy;
		}

		public void SetLot(SpecialOfferLotDataBase lot)
		{
			_lot = lot;
			if (_desc != null)
			{
				_desc.Context = lot.OnContextParams;
				if (string.IsNullOrEmpty(lot.descriptionTag))
					_desc.Text = lot.GetDefaultDescription();
				else
					_desc.TextId = lot.descriptionTag;
			}
			if (_price != null)
				_price.Text = lot.GetPrice();
			if (_buyButton != null && !lot.IsCountAllowsToBuy())
				_buyButton.SetState(ButtonWidget.State.Disabled);
		}

		private void _OnBuy(ButtonWidget button)
		{
			if (_lot == null || !_lot.IsCountAllowsToBuy())
				return;
			if (_lot.IsInApp())
				new SpecialOfferBuyInApp().buyInApp(_lot.getShortName(), _lot.lotId);
			else
				_lot.SendBuyRequest();
		}
	}
}
