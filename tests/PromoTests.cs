using System.Linq;
using Xunit;

// The promo events the stand-in runs (promo.status.json, at login too): the winter sale's button on the map
// screen with its presents bought through the shop's buy dialog, the loot event's panel and form (the hero's
// place, its score raised by a won fight's loot, its daily reward) and the shop's Advert tab with the items
// of the event that has them.
[Collection("game")]
public class PromoTests
{
	private readonly GameFixture game;

	public PromoTests(GameFixture game)
	{
		this.game = game;
	}

	// The hero's presents of the event (prototype 6001).
	private static int Presents()
	{
		return Logic.GameData.hero.items.FindAll(item => item.protoId == 6001).Count;
	}

	// The hero's coffees (prototype 2), the loot event's daily item.
	private static int Coffees()
	{
		return Logic.GameData.hero.items.FindAll(item => item.protoId == 2).Count;
	}

	// The loot event's form, from the HUD's event panel.
	private Gui.Events.LootEventForm OpenLootEvent()
	{
		Gui.Widget socket = Gui.Hud.HudForm.Get().FindDescendantByName("promo_event_panel");
		Assert.True(game.RunUntil(() => socket.FindDescendantByName("EventButton") != null, 5));
		// The panel comes with the login's score, which may follow the map's forms: a tap while they still come
		// is lost, and the player taps again.
		for (int tap = 0; tap < 2 && Gui.Form.Query(form => form is Gui.Events.LootEventForm) == null; tap++)
		{
			game.Tap(socket.FindDescendantByName("EventButton"));
			game.RunUntil(() => Gui.Form.Query(form => form is Gui.Events.LootEventForm) != null, 3);
		}
		Gui.Events.LootEventForm opened = game.Open<Gui.Events.LootEventForm>(5);
		Assert.NotNull(opened);
		return opened;
	}

	// At login the winter sale's button and the loot event's panel stand on the HUD; two presents are sold for
	// the price the event's presents list gives them, each a new item that the hero keeps.
	[Fact]
	public void PromoEventsAtLoginShowTheirButtonsAndTheWinterSaleSellsItsPresent()
	{
		game.Restart();
		game.Home();
		Gui.Widget button = Gui.Hud.HudForm.Get().FindDescendantByName("promo_winter");
		Assert.True(game.RunUntil(() => button.Visible, 5));
		Assert.NotNull(Gui.Hud.HudForm.Get().FindDescendantByName("promo_event_panel").FindDescendantByName("EventButton"));
		int money = Logic.GameData.hero.money, presents = Presents();
		game.Tap(button);
		Gui.Events.WinterEventForm form = game.Open<Gui.Events.WinterEventForm>(5);
		Assert.True(game.RunUntil(() => form.FindDescendantByName("button_buy1") != null, 5));
		int price = ((Logic.IItemPrice)Logic.GameData.getItemProto(6001)).Money();
		for (int bought = 1; bought <= 2; bought++)
		{
			game.Tap(form.FindDescendantByName("button_buy1"));
			game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Presents() == presents + bought && Logic.GameData.hero.money == money - bought * price, 5));
		}
		game.Restart();
		Assert.Equal(presents + 2, Presents());
		game.Home();
	}

	// The event's panel stands in the promo buttons' row, off the energy bar: the bar still shows its hint and
	// shop. The panel's form shows the hero's place and score, which a won fight raises.
	[Fact]
	public void LootEventShowsTheHerosPlaceAndAWonFightRaisesItsScore()
	{
		game.Home();
		Gui.Widget energy = Gui.Hud.HudForm.Get().FindDescendantByName("energy_bar");
		game.Tap(energy);
		Assert.NotNull(game.Open<Gui.CommonHintForm>(5));
		Assert.Null(Gui.Form.Query(form => form is Gui.Events.LootEventForm));
		game.Home();
		game.Tap(energy.FindDescendantByName("action_button"));
		Assert.NotNull(game.Open<Gui.StaminaShopForm>(5));
		game.Home();
		Gui.Events.LootEventForm form = OpenLootEvent();
		Assert.Contains("Loot hunt", MailTests.Texts(form, null));
		Assert.True(game.RunUntil(() => MailTests.W<Gui.TextWidget>(form, "label_rating_place").Text == "1", 5));
		int score = int.Parse(MailTests.W<Gui.TextWidget>(form, "label_rating_points").Text);
		game.Home();
		BattleTests.WinNpcFight(game);
		game.Home();
		form = OpenLootEvent();
		Assert.True(game.RunUntil(() => int.Parse(MailTests.W<Gui.TextWidget>(form, "label_rating_points").Text) > score, 5));
		Assert.Equal("1", MailTests.W<Gui.TextWidget>(form, "label_rating_place").Text);
		game.Home();
	}

	// On a new day the loot event's form, opened first after the login, brings the event's daily reward (its money
	// or stars and a coffee), which reaches the hero; the reward's form opens with no exception and shows the coffee
	// today and on each day to come. A second login that day brings none.
	[Fact]
	public void LootEventsDailyRewardComesOnceADay()
	{
		try
		{
			GameServer.GameHandler.Moved = 86400000L;
			game.Restart();
			// The new day's login reward opens first.
			game.RunUntil(() => Gui.DailyRewardForm._oneSecondPassed == null, 10);
			game.Home();
			int money = Logic.GameData.hero.money, stars = Logic.GameData.hero.stars, coffees = Coffees();
			Gui.DailyRewardForm daily = null;
			Assert.Null(game.ExceptionLogged(() =>
			{
				OpenLootEvent();
				daily = game.Open<Gui.DailyRewardForm>(5);
			}));
			Assert.NotNull(daily);
			string coffee = Logic.GameData.getItemProto(2).getItemImageId();
			Assert.True(game.RunUntil(() => MailTests.Texts(daily, "label_today").Any(text => (text.Contains("icon_money") || text.Contains("icon_star")) && text.Contains(coffee)), 5));
			string[] days = Enumerable.Range(1, 5).Select(day => (Gui.ImageWidget)MailTests.W<Gui.Widget>(daily, "slot_" + day).FindChildByName("icon")).Where(icon => icon.Visible).Select(icon => icon.ImageId).ToArray();
			Assert.NotEmpty(days);
			Assert.All(days, image => Assert.Equal(coffee, image));
			Assert.True(game.RunUntil(() => (Logic.GameData.hero.money > money || Logic.GameData.hero.stars > stars) && Coffees() == coffees + 1, 5));
			game.Tap(daily.FindDescendantByName("button_ok"));
			game.Restart();
			game.Home();
			money = Logic.GameData.hero.money;
			stars = Logic.GameData.hero.stars;
			Gui.Events.LootEventForm form = OpenLootEvent();
			Assert.True(game.RunUntil(() => MailTests.W<Gui.TextWidget>(form, "label_rating_place").Text == "1", 5));
			game.RunUntil(() => false, 2);
			Assert.Null(Gui.Form.Query(f => f is Gui.DailyRewardForm));
			Assert.Equal(new[] { money, stars }, new[] { Logic.GameData.hero.money, Logic.GameData.hero.stars });
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
		}
		game.Restart();
		game.Home();
	}

	// The shop's Advert tab, there while an event has items, lists the event's items, which it sells.
	[Fact]
	public void AdvertTabListsAndSellsTheEventsItems()
	{
		game.Home();
		Gui.CityShopForm shop = game.OpenFromCity<Gui.CityShopForm>("btn_shop");
		Gui.Widget advert = shop.FindDescendantByName("btn_advert");
		Assert.True(game.RunUntil(() => advert.Visible && advert.Parent.Visible, 5));
		game.Tap(advert);
		Gui.Widget tab = shop.FindDescendantByName("shop_list_advert");
		Assert.True(game.RunUntil(() => tab.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null) != null, 5));
		game.Settle();
		System.Collections.Generic.List<int> listed = new System.Collections.Generic.List<int>();
		System.Action<Gui.Widget> walk = null;
		walk = w =>
		{
			if ((w as Gui.ShopSlotWidget)?.Proto != null)
				listed.Add(((Gui.ShopSlotWidget)w).Proto.id);
			foreach (Gui.Widget child in w.ChildList)
				walk(child);
		};
		walk(tab);
		Assert.Equal(new[] { 2, 2002 }, listed.OrderBy(id => id));
		// The tambourine bought there for its price, a new item of the hero's.
		Logic.HeroData hero = Logic.GameData.hero;
		int money = hero.money, tambourines = hero.items.FindAll(item => item.protoId == 2002).Count;
		game.Tap(tab.FindDescendant<Gui.ShopSlotWidget>(slot => slot.Proto != null && slot.Proto.id == 2002).buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => hero.items.FindAll(item => item.protoId == 2002).Count == tambourines + 1 && hero.money == money - 40, 5));
		game.Home();
	}
}
