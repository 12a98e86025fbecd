using System.Linq;
using Xunit;

// The city's shop and salon, the studio's bar (buff shop) and the hero's inventory: the lists the
// server sends, buying, selling and moving items; the hero's money, toxicity, items and look follow
// the server's replies.
[Collection("game")]
public class ShopTests
{
	private readonly GameFixture game;

	public ShopTests(GameFixture game)
	{
		this.game = game;
	}

	private T OpenFromCity<T>(string button) where T : Gui.Form
	{
		game.Home();
		return game.OpenFromCity<T>(button);
	}

	// The slot of the weapons tab that sells the item of that prototype.
	private static Gui.ShopSlotWidget Weapon(GameFixture game, Gui.CityShopForm shop, int proto)
	{
		if (shop.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null && s.Proto.id == proto) == null)
			game.Tap(shop.FindDescendantByName("btn_weapon"));
		Gui.ShopSlotWidget slot = null;
		Assert.True(game.RunUntil(() => (slot = shop.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null && s.Proto.id == proto)) != null, 5));
		return slot;
	}

	/// <summary>The weapon of that prototype bought in the shop: the money its price less, a new item of the hero's.</summary>
	internal static Logic.Item Buy(GameFixture game, Gui.CityShopForm shop, int proto, int price)
	{
		Logic.HeroData hero = Logic.GameData.hero;
		int money = hero.money;
		System.Collections.Generic.List<Logic.Item> had = new System.Collections.Generic.List<Logic.Item>(hero.items);
		game.Tap(Weapon(game, shop, proto).buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Logic.Item bought = null;
		Assert.True(game.RunUntil(() => (bought = hero.items.Find(i => i.protoId == proto && !had.Exists(h => h.id == i.id))) != null && hero.money == money - price, 5));
		return bought;
	}

	// Drumsticks (30) and a guitar (100), each a new item in a backpack slot of its own; a guitar with
	// too little money is refused.
	[Fact]
	public void PurchasesTakeTheirPricesAndGiveTheItemsAskedInFreeSlots()
	{
		Gui.CityShopForm shop = OpenFromCity<Gui.CityShopForm>("btn_shop");
		Logic.Item sticks = Buy(game, shop, 2001, 30), guitar = Buy(game, shop, 1, 100);
		Logic.HeroData hero = Logic.GameData.hero;
		foreach (Logic.Item item in new[] { sticks, guitar })
			Assert.Single(hero.items, i => !i.isOn && i.slot == item.slot);
		int money = hero.money, guitars = hero.items.FindAll(i => i.protoId == 1).Count;
		hero.money = 99;
		game.Tap(Weapon(game, shop, 1).buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.NotNull(game.Open<Gui.MessageForm>(5));
		hero.money = money;
		Assert.Equal(guitars, hero.items.FindAll(i => i.protoId == 1).Count);
		game.Home();
	}

	// Drumsticks bought and sold again: the shop offers half their price, pays it and takes them.
	[Fact]
	public void SellingAnItemRemovesItAndPaysItsSellPrice()
	{
		Gui.CityShopForm shop = OpenFromCity<Gui.CityShopForm>("btn_shop");
		Logic.Item sticks = Buy(game, shop, 2001, 30);
		int money = Logic.GameData.hero.money;
		game.Tap(shop.FindDescendant<Gui.ItemSlotWidget>(s => s.Item != null && s.Item.id == sticks.id));
		game.Tap(shop.FindDescendantByName("sell_slot"));
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money + 15 && Logic.GameData.hero.findItem(sticks.id) == null, 5));
		// The tap on the sell slot stays in the slot: the shop is still open.
		Assert.Equal(Gui.Widget.Age.Constructed, shop.GetAge());
	}

	// Two golden microphones bought for their stars (2 each, items.xml): the shop buys none back for money,
	// so the sell slot offers to throw each away; the one thrown is gone, the other stays, and after a new
	// login neither is there.
	[Fact]
	public void AnItemTheShopDoesNotBuyBackIsThrownAway()
	{
		BankTests.StarsFor(game, 4);
		Gui.CityShopForm shop = OpenFromCity<Gui.CityShopForm>("btn_shop");
		Logic.Item[] microphones = { Buy(game, shop, 2020, 0), Buy(game, shop, 2020, 0) };
		foreach (Logic.Item item in microphones)
		{
			game.Tap(shop.FindDescendant<Gui.ItemSlotWidget>(s => s.Item != null && s.Item.id == item.id));
			game.Tap(shop.FindDescendantByName("sell_slot"));
			Gui.ShopBuyMessageForm drop = game.Open<Gui.ShopBuyMessageForm>(5);
			Assert.Equal("Throw away", ((Gui.ButtonWidget)drop.FindDescendantByName("button_ok")).Text);
			game.Tap(drop.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Logic.GameData.hero.findItem(item.id) == null, 5));
			Assert.Equal(item == microphones[0], Logic.GameData.hero.findItem(microphones[1].id) != null);
		}
		game.Restart();
		Assert.DoesNotContain(Logic.GameData.hero.items, i => microphones.Any(m => m.id == i.id));
		game.Home();
	}

	// The weapons tab lists the golden microphone with its image: no image the tab shows is missing.
	[Fact]
	public void TheWeaponsTabListsTheMicrophoneWithItsImage()
	{
		int logged = game.Logged.Count;
		Weapon(game, OpenFromCity<Gui.CityShopForm>("btn_shop"), 2020);
		game.RunUntil(() => false, 1);
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("not found!"));
		game.Home();
	}

	// The studio asks for the hero's toxicity (the reply sets the next asking time, 2000000000) and shows
	// the kept hero's own (50). The coffee costs money;
	// the server's use result leaves the hero no toxicity.
	[Fact]
	public void StudioShowsTheHerosToxicityWhichCoffeeFromTheBarLowersAndMakesNoVip()
	{
		Gui.StudioForm studio = game.OpenStudio();
		Assert.True(game.RunUntil(() => Logic.GameData.hero.txtm == 2000000000 && ((Gui.TextWidget)studio.FindDescendantByName("label_toxic")).Text == "50%", 5));
		bool vip = Logic.GameData.hero.hasVipAccount();
		int reals = Logic.GameData.hero.reals;
		game.Tap(studio.FindDescendantByName("buffs_btn"));
		Gui.BuffShopForm bar = game.Open<Gui.BuffShopForm>(5);
		Gui.ShopSlotWidget coffee = null;
		Assert.True(game.RunUntil(() => (coffee = bar.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null && s.Proto.id == 2)) != null, 5));
		game.Tap(coffee.buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.toxic == 0, 5));
		Assert.Equal(vip, Logic.GameData.hero.hasVipAccount());
		Assert.Equal(reals, Logic.GameData.hero.reals);
	}

	[Fact]
	public void TheBarsToxicityHintLeavesTheBarOpen()
	{
		game.Restart();
		game.Tap(game.OpenStudio().FindDescendantByName("buffs_btn"));
		Gui.BuffShopForm bar = game.Open<Gui.BuffShopForm>(5);
		// The hint lists the stats' hints that the new login gave.
		Assert.Null(game.ExceptionLogged(() => game.Tap(bar.FindDescendantByName("immunity_touch"))));
		Assert.NotNull(game.Open<Gui.CommonHintForm>(5));
		Assert.Equal(Gui.Widget.Age.Constructed, bar.GetAge());
		game.Home();
	}

	// The studio's inventory slot of that kind and index.
	private Gui.ItemSlotWidget Slot(Gui.StudioForm studio, Logic.GameEnum.eInventoryType type, int index)
	{
		Gui.ItemSlotWidget slot = null;
		game.RunUntil(() => (slot = studio.FindDescendant<Gui.ItemSlotWidget>(s => s.cellType == type && s.getIndex() == index)) != null, 5);
		return slot;
	}

	// Drumsticks bought, then moved in the studio to battle slot 2: they stand there after the reply,
	// which carries the hero's kept inventory.
	[Fact]
	public void ABoughtItemMovedToBattleSlot2StandsThereAfterTheReply()
	{
		Logic.Item sticks = Buy(game, OpenFromCity<Gui.CityShopForm>("btn_shop"), 2001, 30);
		int slot = sticks.slot;
		Gui.StudioForm studio = game.OpenStudio();
		int logged = game.Logged.Count;
		game.Tap(Slot(studio, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BACKPACK, slot));
		game.Tap(Slot(studio, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE, 2));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.findItem(sticks.id) is Logic.Item item && item.isOn && item.slot == 2, 5));
		// The move's reply reads into its model.
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("Can't convert"));
		// Back to the backpack for the other tests.
		Logic.HeroInventory.requestInventoryMove(2, slot, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BACKPACK);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.findItem(sticks.id) is Logic.Item item && !item.isOn && item.slot == slot, 5));
		game.Home();
	}

	[Fact]
	public void SalonSellsTheChosenColourAndTheHeroWearsIt()
	{
		// The hero wears hair 1 in colour 0; colour 1 costs 10 (get.equip.json).
		game.Home();
		Logic.GameData.hero.equip[1] = 1;
		Logic.GameData.hero.colors[1] = 0;
		int money = Logic.GameData.hero.money;
		int logged = game.Logged.Count;
		Gui.BoutiqueForm salon = OpenFromCity<Gui.BoutiqueForm>("btn_salon");
		game.Tap(salon.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "hair"));
		Gui.ColorItemWidget colour = null;
		Assert.True(game.RunUntil(() => (colour = salon.FindDescendant<Gui.ColorItemWidget>(c => c.FindDescendantByName("price").Visible)) != null, 5));
		// The hair previews, drawn with no misc piece (type 0), find each part they draw.
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("not found. Sex"));
		game.Tap(colour.FindDescendantByName("area"));
		game.Tap(salon.FindDescendantByName("button_buy"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money - 10 && Logic.GameData.hero.colors[1] == 1, 5));
		// The hero keeps the look: a new login wears it.
		game.Restart();
		Assert.Equal(1, Logic.GameData.hero.colors[1]);
		game.Home();
	}
}
