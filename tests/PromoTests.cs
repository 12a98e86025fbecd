using System.Linq;
using Xunit;

// A promo event the server announces: its button on the map screen, its form with the event's
// presents, and a present bought through the shop's buy dialog.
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

	// Two presents are sold for the price the event's presents list gives them, each a new item that the hero keeps.
	[Fact]
	public void PromoEventFromTheServerShowsItsButtonAndSellsItsPresent()
	{
		game.Home();
		int money = Logic.GameData.hero.money, presents = Presents();
		Gui.Widget button = Gui.Hud.HudForm.Get().FindDescendantByName("promo_winter");
		game.Server.Push("promo.status", "{\"list\":[{\"id\":6001,\"label\":\"winter_sale_01\",\"presents\":true,\"start\":0,\"etm\":4000000000000}]}");
		Assert.True(game.RunUntil(() => button.Visible, 5));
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

	// With the events running, each HUD button opens its own event, whose presents' images are all there.
	[Fact]
	public void EachPromoButtonOpensItsOwnEvent()
	{
		game.Home();
		string[][] events = { new[] { "winter_sale_01", "promo_winter", "WinterEventForm" }, new[] { "spring_1", "promo_summer", "SummerEventForm" },
			new[] { "Invasion_mutants1", "promo_mutants", "MutantInvasionForm" }, new[] { "zombimusic", "promo_zombie", "ZombieMusicForm" },
			new[] { "nightmare2", "promo_nightmare", "NightmareForm" }, new[] { "patrik_day", "promo_patrik", "PatrikDayForm" }, new[] { "MayEaster_1", "promo_easter", "MayEasterForm" } };
		game.Server.Push("promo.status", "{\"list\":[" + string.Join(",", events.Select((e, i) => "{\"id\":" + (6001 + i) + ",\"label\":\"" + e[0] + "\",\"presents\":true,\"start\":0,\"etm\":4000000000000}")) + "]}");
		int logged = game.Logged.Count;
		foreach (string[] e in events)
		{
			Gui.Widget button = Gui.Hud.HudForm.Get().FindDescendantByName(e[1]);
			Assert.True(game.RunUntil(() => button.Visible, 5));
			game.Tap(button);
			Assert.True(game.RunUntil(() => Gui.Form.Query(form => form.GetType().Name == e[2]) != null, 5), e[2]);
			game.Settle();
			game.Home();
		}
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("not found!"));
	}

	// The event's panel stands in the promo buttons' row, off the energy bar: the bar still shows its hint and shop.
	[Fact]
	public void LootEventOpensFromTheEventPanel()
	{
		game.Home();
		// The event is running (promo.status), rated (promo.rtlist), and the hero's scores name it.
		game.Server.Push("promo.status", "{\"list\":[{\"id\":6003,\"label\":\"loot_1\",\"type\":4,\"start\":0,\"etm\":4000000000000}]}");
		game.Server.Push("promo.rtlist", "{\"list\":[{\"id\":6003,\"label\":\"loot_1\",\"type\":4,\"start\":0,\"etm\":4000000000000}]}");
		MailTests.Push(game, "change.hero", "{\"_t\":26,\"type\":\"evsc\",\"eid\":6003,\"score\":5,\"prg\":1,\"prgmax\":10}");
		Gui.Widget socket = Gui.Hud.HudForm.Get().FindDescendantByName("promo_event_panel");
		Assert.True(game.RunUntil(() => socket.FindDescendantByName("EventButton") != null, 5));
		// A tap on the bar shows its hint, its + the energy shop.
		Gui.Widget energy = Gui.Hud.HudForm.Get().FindDescendantByName("energy_bar");
		game.Tap(energy);
		Assert.NotNull(game.Open<Gui.CommonHintForm>(5));
		Assert.Null(Gui.Form.Query(form => form is Gui.Events.LootEventForm));
		game.Home();
		game.Tap(energy.FindDescendantByName("action_button"));
		Assert.NotNull(game.Open<Gui.StaminaShopForm>(5));
		game.Home();
		game.Tap(socket.FindDescendantByName("EventButton"));
		Gui.Events.LootEventForm form = game.Open<Gui.Events.LootEventForm>(5);
		Assert.Contains("Loot hunt", MailTests.Texts(form, null));
	}
}
