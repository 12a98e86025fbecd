using Gui;
using Logic;
using Xunit;

// The bank (rubies for real money), the star exchange, the VIP club and the special offers: what
// the server sells and what the hero holds after it answers. A bank pack is never paid here: the
// store stays unpaid.
[Collection("game")]
public class BankTests
{
	private readonly GameFixture game;

	public BankTests(GameFixture game)
	{
		this.game = game;
	}

	private void TapHudBar(string bar)
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName(bar).FindDescendantByName("action_button"));
	}

	[Fact]
	public void BankShowsThePacksButAPackIsNotPaidWithoutTheStore()
	{
		int reals = GameData.hero.reals;
		TapHudBar("gems_bar");
		BankForm bank = game.Open<BankForm>(5);
		BankSlotWidget pack = null;
		Assert.True(game.RunUntil(() => (pack = bank?.FindDescendant<BankSlotWidget>(s => true)) != null, 5));
		Assert.Equal("10", ((TextWidget)pack.FindDescendantByName("label_rubins")).Text);
		game.Tap(pack.FindDescendantByName("button_buy"));
		bool answered = false;
		GameCore.NetworkClient.SendQuery("get.stm", null).addEventListener(e => answered = true);
		Assert.True(game.RunUntil(() => answered, 5));
		Assert.Equal(reals, GameData.hero.reals);
	}

	[Fact]
	public void ExchangeTurnsRubiesIntoStarsAsTheServerSays()
	{
		GameData.hero.reals = 5;
		TapHudBar("stars_bar");
		ExchangeForm exchange = game.Open<ExchangeForm>(5);
		ButtonWidget ok = (ButtonWidget)exchange.FindDescendantByName("button_ok");
		Assert.True(game.RunUntil(() => ok.GetState() == ButtonWidget.State.Normal, 5));
		game.Tap(ok);
		Assert.True(game.RunUntil(() => GameData.hero.stars == 10 && GameData.hero.reals == 4, 5));
		// The HUD's bars follow the stored hero's change.
		Assert.True(game.RunUntil(() => HudBarShows("stars_bar", "10") && HudBarShows("gems_bar", "4"), 5));
	}

	private static bool HudBarShows(string bar, string value)
	{
		return ((TextWidget)Gui.Hud.HudForm.Get().FindDescendantByName(bar).FindDescendantByName("value_label")).Text == value;
	}

	[Fact]
	public void VipClubSellsTheChosenAccount()
	{
		// The week's account costs 3 rubies.
		GameData.hero.reals = 5;
		game.Home();
		game.Tap(game.OpenFromCity<CityShopForm>("btn_shop").FindDescendantByName("btn_vip"));
		VIPForm vip = game.Open<VIPForm>(5);
		game.Tap(vip.FindDescendant<ButtonWidget>(b => b.Tag == "ButtonTime1"));
		game.Tap(vip.FindDescendantByName("button_buy"));
		Assert.NotNull(game.Open<VipCongratForm>(5));
		Assert.True(GameData.hero.hasVipAccount());
	}

	[Fact]
	public void SpecialOfferButtonOpensTheOfferAndABoughtLotCountsItDown()
	{
		game.Home();
		Gui.Hud.SpecialOfferButtonWidget button = null;
		Assert.True(game.RunUntil(() => (button = Gui.Hud.HudForm.Get().FindDescendant<Gui.Hud.SpecialOfferButtonWidget>(b => b.Visible)) != null, 5));
		game.Tap(button.FindDescendantByName("action_button"));
		SpecialOfferForm offer = game.Open<SpecialOfferForm>(5);
		game.Tap(offer.FindDescendant<SpecialOfferLotWidget>(l => true).FindDescendantByName("button_buy"));
		Assert.True(game.RunUntil(() => GameData.findSpecialOffer(2001)?.startCounterValue == 9, 5));
	}
}
