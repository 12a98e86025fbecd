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

	internal static void TapHudBar(GameFixture game, string bar)
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName(bar).FindDescendantByName("action_button"));
	}

	/// <summary>Rubies exchanged for stars until the hero has that many stars: the wheel turned up to the rubies short, four rows a drag.</summary>
	internal static void StarsFor(GameFixture game, int stars)
	{
		while (GameData.hero.stars < stars)
		{
			int had = GameData.hero.stars;
			TapHudBar(game, "stars_bar");
			ExchangeForm exchange = game.Open<ExchangeForm>(5);
			ButtonWidget ok = (ButtonWidget)exchange.FindDescendantByName("button_ok");
			Assert.True(game.RunUntil(() => ok.GetState() == ButtonWidget.State.Normal, 5));
			int rate = GameData.exchangeCurs.starsForRubin;
			for (int rows = (stars - had + rate - 1) / rate - 1; rows > 0; rows -= 4)
				Drag(game, exchange.FindDescendantByName("number_picker"), new Geom2d.Vector(0, -64 * System.Math.Min(rows, 4)));
			game.Tap(ok);
			Assert.True(game.RunUntil(() => GameData.hero.stars > had, 5));
		}
		game.Home();
	}

	/// <summary>An energy drink bought in the energy bar's shop; the hero's energy comes as the server keeps it.</summary>
	internal static void BuyDrink(GameFixture game)
	{
		int money = GameData.hero.money;
		TapHudBar(game, "energy_bar");
		StaminaShopForm shop = game.Open<StaminaShopForm>(5);
		ShopSlotWidget drink = null;
		Assert.True(game.RunUntil(() => (drink = shop.FindDescendant<ShopSlotWidget>(s => s.Proto != null && s.Proto.id == 7)) != null, 5));
		game.Tap(drink.buyButton);
		game.Tap(game.Open<ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => GameData.hero.money != money, 5));
		game.Home();
	}

	[Fact]
	public void BankShowsThePacksButAPackIsNotPaidWithoutTheStore()
	{
		int reals = GameData.hero.reals;
		TapHudBar(game, "gems_bar");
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

	// A person's drag on the widget by the offset (GUI points): pressed, moved in steps, held still, released.
	internal static void Drag(GameFixture game, Widget widget, Geom2d.Vector by)
	{
		game.Settle();
		Geom2d.Vector start = widget.ScreenRect.Center;
		Mouse(start, true);
		for (int step = 1; step <= 4; step++)
			Mouse(start + by * (step / 4f), true);
		for (int frame = 0; frame < 10; frame++)
			Mouse(start + by, true);
		Mouse(start + by, false);
		Mouse(start + by, false);
	}

	private static void Mouse(Geom2d.Vector point, bool down)
	{
		Geom2d.Vector at = (point * GuiSystem.Scale + GuiSystem.Translation) * GuiScreenInfo.AvRatio();
		UnityEngine.Input.mousePosition = new UnityEngine.Vector3(at.x, GuiScreenInfo.Height - at.y, 0);
		UnityEngine.Input.SetMouseButton(0, down);
		UnityEngine.PlayerLoop.RunFrame();
	}

	[Fact]
	public void ExchangeChangesTheRubiesTurnedToIntoStars()
	{
		// The wheel starts at 1 ruby; a row up turns it to 2. The server's rate is 10 stars a ruby.
		int reals = GameData.hero.reals, stars = GameData.hero.stars;
		TapHudBar(game, "stars_bar");
		ExchangeForm exchange = game.Open<ExchangeForm>(5);
		ButtonWidget ok = (ButtonWidget)exchange.FindDescendantByName("button_ok");
		Assert.True(game.RunUntil(() => ok.GetState() == ButtonWidget.State.Normal, 5));
		Drag(game, exchange.FindDescendantByName("number_picker"), new Geom2d.Vector(0, -64));
		Assert.True(game.RunUntil(() => ((TextWidget)exchange.FindDescendantByName("receive_value")).Text.Contains("20"), 5));
		game.Tap(ok);
		Assert.True(game.RunUntil(() => GameData.hero.stars == stars + 20 && GameData.hero.reals == reals - 2, 5));
		// The HUD's bars follow the stored hero's change.
		Assert.True(game.RunUntil(() => HudBarShows("stars_bar", (stars + 20).ToString()) && HudBarShows("gems_bar", (reals - 2).ToString()), 5));
	}

	private static bool HudBarShows(string bar, string value)
	{
		return ((TextWidget)Gui.Hud.HudForm.Get().FindDescendantByName(bar).FindDescendantByName("value_label")).Text == value;
	}

	[Fact]
	public void AnAccountTooDearOffersTheBankAndTheBankOpensFromIt()
	{
		// The week's account costs 3 rubies; the hero has 1.
		int reals = GameData.hero.reals;
		GameData.hero.reals = 1;
		BuyTheWeeksAccount();
		game.Tap(game.Open<MessageForm>(5).FindDescendantByName("button_ok"));
		Assert.NotNull(game.Open<BankForm>(5));
		GameData.hero.reals = reals;
		game.Home();
	}

	// The week's account costs 3 rubies (items.xml); its 7 days run on from the account's end, or from now.
	[Fact]
	public void VipClubSellsTheWeeksAccountAndTheVipBarShowsItsDays()
	{
		HeroData hero = GameData.hero;
		int reals = hero.reals;
		double days = hero.hasVipAccount() ? (LogicSession.UnixTimeToDateTime(hero.acu * 1000L).ToLocalTime() - System.DateTime.Now).TotalDays : 0;
		BuyTheWeeksAccount();
		Assert.NotNull(game.Open<VipCongratForm>(5));
		game.Home();
		Assert.True(game.RunUntil(() => hero.reals == reals - 3 && HudBarShows("vip_bar", System.Math.Round(days + 7) + " d"), 5));
	}

	// The shop of the energy bar sells energy drinks (10 money for 5 energy, items.xml): the second
	// changes what the first left by as much.
	[Fact]
	public void EnergyShopSellsDrinksForTheirMoney()
	{
		HeroData hero = GameData.hero;
		BuyDrink(game);
		int money = hero.money, energy = hero.energy;
		BuyDrink(game);
		Assert.True(game.RunUntil(() => hero.money == money - 10 && hero.energy == energy + 5, 5));
	}

	// The ticket bar sells a concert ticket for the concert list's price in rubies.
	[Fact]
	public void TicketBarSellsATicketForItsRubies()
	{
		int reals = GameData.hero.reals;
		ConcertTests.BuyTicket(game);
		Assert.Equal(reals - GameData.ticketPrice, GameData.hero.reals);
	}

	// A week's account bought, then the server's clock moved past its end (the client's takes the server's
	// at a new login): the header the client then asks for ends the account, and the client asks no more.
	[Fact]
	public void AVipWeekThatRanOutEndsWithTheServersHeaderAndItsQueries()
	{
		HeroData hero = GameData.hero;
		BuyTheWeeksAccount();
		Assert.True(game.RunUntil(() => hero.hasVipAccount(), 5));
		try
		{
			GameServer.GameHandler.Moved = (hero.acu + 60) * 1000L - GameServer.GameHandler.Now();
			game.Restart();
			Assert.True(game.RunUntil(() => !GameData.hero.acc, 5));
			int asked = Asked(game, "get.header");
			Assert.NotEqual(0, asked);
			game.RunUntil(() => false, 3);
			Assert.Equal(asked, Asked(game, "get.header"));
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
			game.Restart();
			game.Home();
		}
	}

	/// <summary>How many times the log shows the query sent.</summary>
	private static int Asked(GameFixture game, string query)
	{
		return System.Linq.Enumerable.Count(game.Logged, line => line.Contains("SendQuery: " + query + ","));
	}

	/// <summary>The week's account chosen in the VIP club, from the shop, and the buy button tapped.</summary>
	private void BuyTheWeeksAccount()
	{
		game.Home();
		game.Tap(game.OpenFromCity<CityShopForm>("btn_shop").FindDescendantByName("btn_vip"));
		VIPForm vip = game.Open<VIPForm>(5);
		game.Tap(vip.FindDescendant<ButtonWidget>(b => b.Tag == "ButtonTime1"));
		game.Tap(vip.FindDescendantByName("button_buy"));
	}

	// Two offers at once (soff.list): each button opens its own offer.
	[Fact]
	public void EachSpecialOfferButtonOpensItsOwnOfferAndABoughtLotCountsItDown()
	{
		game.Home();
		System.Collections.Generic.IList<Gui.Hud.SpecialOfferButtonWidget> buttons = null;
		Assert.True(game.RunUntil(() => (buttons = Gui.Hud.HudForm.Get().SelectDescendants<Gui.Hud.SpecialOfferButtonWidget>(b => b.Visible)).Count == 2, 5));
		foreach (Gui.Hud.SpecialOfferButtonWidget each in buttons)
		{
			game.Home();
			game.Tap(each.FindDescendantByName("action_button"));
			Assert.Equal(each.GetOfferData().offerId, game.Open<SpecialOfferForm>(5).GetData().offerId);
		}
		game.Home();
		Gui.Hud.SpecialOfferButtonWidget button = System.Linq.Enumerable.First(buttons, b => b.GetOfferData().offerId == 2001);
		game.Tap(button.FindDescendantByName("action_button"));
		SpecialOfferForm offer = game.Open<SpecialOfferForm>(5);
		// The lot sells a tambourine (40 money in items.xml) at its discount of 50%.
		int money = GameData.hero.money, tambourines = GameData.hero.items.FindAll(i => i.protoId == 2002).Count, counter = GameData.findSpecialOffer(2001).startCounterValue;
		game.Tap(offer.FindDescendant<SpecialOfferLotWidget>(l => true).FindDescendantByName("button_buy"));
		Assert.True(game.RunUntil(() => GameData.findSpecialOffer(2001)?.startCounterValue == counter - 1, 5));
		Assert.True(game.RunUntil(() => GameData.hero.money == money - 20 && GameData.hero.items.FindAll(i => i.protoId == 2002).Count == tambourines + 1, 5));
		// The server's counter, asked when the button opens the offer again, is the one counted down.
		game.Home();
		game.Tap(button.FindDescendantByName("action_button"));
		Assert.NotNull(game.Open<SpecialOfferForm>(5));
		Assert.Equal(counter - 1, GameData.findSpecialOffer(2001).startCounterValue);
	}
}
