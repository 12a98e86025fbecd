/*
 * Shows a dialog that lists presents the player can buy for another hero, paid with the
 * alternative price, along with the player's current balances. Once built, the form asks the
 * server for the "promo.presents" list and hands the response model to the slot list.
 * SetTargetHero tells the list which hero the presents are for, and _updateHero refreshes the
 * balance line whenever hero data changes.
 */
using Common;
using Logic;
namespace Gui
{
	public sealed class DonateGiftShopForm : DialogForm
	{
		[BindWidget("label_currency")]
		private TextWidget _label_currency;
		[BindWidget("slots")]
		private PresentsShopList _itemsList;
		public DonateGiftShopForm()
		{
		}
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			this.ApplyProto("DonateGiftShopForm");
		}
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			// The slot list must be in alternative-price mode before any items arrive from the
			// request below.
			this._itemsList.useAlternativePrice(true);
			ClientMsg query = global::GameCore.NetworkClient.SendQuery("promo.presents", null);
			// SendQuery can return null, and then no list is loaded, so the slots stay empty.
			if (query != null)
			{
				query.addEventListener(new EventDispatcher.dispatchHandlerDelegate(this.onList));
			}
		}
		private bool onList(Logic.Event evt)
		{
			NetworkQueryEvent networkQueryEvent = evt as NetworkQueryEvent;
			ClientMsg clientMsg = networkQueryEvent.owner as ClientMsg;
			// A failed request leaves the list as it was; the handler returns true either way.
			if (networkQueryEvent.isSuccess)
			{
				Logic.ProtocolModels.PromoEventListPresentsResponseProtocolModel model = clientMsg.GetModel<Logic.ProtocolModels.PromoEventListPresentsResponseProtocolModel>(false);
				this._itemsList.ParseItems(model);
			}
			return true;
		}
		protected override void _updateHero(HeroData hero)
		{
			base._updateHero(hero);
			// The YOU_HAVE_CURRENCY text gets one argument: the player's stars with the stars
			// icon, a space, then the player's reals with the ruby icon. Each amount is bold,
			// coloured and enlarged.
			this._label_currency.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", new object[]
			{
				FormattedText.getBold(FormattedText.changeFontSize(FormattedText.getColored(GameRender.FormatAsMoney(GameData.hero.stars, 3), 16777215u), 2)) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG) + " " + FormattedText.getBold(FormattedText.changeFontSize(FormattedText.getColored(GameRender.FormatAsMoney(GameData.hero.reals, 3), 16777215u), 2)) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG)
			});
		}
		internal void SetTargetHero(HeroData heroData)
		{
			this._itemsList.setTargetHero(heroData);
		}
	}
}
