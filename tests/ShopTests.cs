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

	[Fact]
	public void BuyFromTheListTakesTheMoneyAndGivesTheItemTheServerSays()
	{
		Gui.CityShopForm shop = OpenFromCity<Gui.CityShopForm>("btn_shop");
		game.Tap(shop.FindDescendantByName("btn_weapon"));
		Gui.ShopSlotWidget slot = null;
		Assert.True(game.RunUntil(() => (slot = shop.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null && s.Proto.id == 2001)) != null, 5));
		game.Tap(slot.buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == 70 && Logic.GameData.hero.findItem(2001) != null, 5));
	}

	[Fact]
	public void SellingAnItemRemovesItAndPaysWhatTheServerSays()
	{
		Gui.CityShopForm shop = OpenFromCity<Gui.CityShopForm>("btn_shop");
		game.Tap(shop.FindDescendant<Gui.ItemSlotWidget>(s => s.Item != null && s.Item.id == 2002));
		game.Tap(shop.FindDescendantByName("sell_slot"));
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == 115 && Logic.GameData.hero.findItem(2002) == null, 5));
		// The tap on the sell slot stays in the slot: the shop is still open.
		Assert.Equal(Gui.Widget.Age.Constructed, shop.GetAge());
	}

	private Gui.StudioForm OpenStudio()
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_studio"));
		return game.Open<Gui.StudioForm>(5);
	}

	[Fact]
	public void CoffeeFromTheBarLowersToxicityAsTheServerSaysAndMakesNoVip()
	{
		// The coffee costs money; the server's use result leaves the hero no toxicity.
		Logic.GameData.hero.toxic = 50;
		bool vip = Logic.GameData.hero.hasVipAccount();
		int reals = Logic.GameData.hero.reals;
		game.Tap(OpenStudio().FindDescendantByName("buffs_btn"));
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
		game.Tap(OpenStudio().FindDescendantByName("buffs_btn"));
		Gui.BuffShopForm bar = game.Open<Gui.BuffShopForm>(5);
		game.Tap(bar.FindDescendantByName("immunity_touch"));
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

	[Fact]
	public void AnItemMovedToBattleSlot2StandsThereAfterTheReply()
	{
		// The hero's inventory as the server keeps it (the tambourine in backpack slot 1).
		game.Home();
		bool listed = false;
		GameCore.NetworkClient.SendQuery("inv.list", null).addEventListener(e => listed = true);
		Assert.True(game.RunUntil(() => listed, 5));
		Gui.StudioForm studio = OpenStudio();
		int logged = game.Logged.Count;
		game.Tap(Slot(studio, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BACKPACK, 1));
		game.Tap(Slot(studio, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE, 2));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.findItem(2002) is Logic.Item item && item.isOn && item.slot == 2, 5));
		// The move's reply reads into its model.
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("Can't convert"));
		// Back to the backpack for the other tests.
		Logic.HeroInventory.requestInventoryMove(2, 1, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE, Logic.GameEnum.eInventoryType.INVENTORY_TYPE_BACKPACK);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.findItem(2002) is Logic.Item item && !item.isOn && item.slot == 1, 5));
		game.Home();
	}

	[Fact]
	public void SalonSellsTheChosenColourAndTheHeroWearsIt()
	{
		// The hero wears hair 1 in colour 0 and has the 10 that colour 1 costs.
		Logic.GameData.hero.equip[1] = 1;
		Logic.GameData.hero.colors[1] = 0;
		Logic.GameData.hero.money = 100;
		Gui.BoutiqueForm salon = OpenFromCity<Gui.BoutiqueForm>("btn_salon");
		game.Tap(salon.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "hair"));
		Gui.ColorItemWidget colour = null;
		Assert.True(game.RunUntil(() => (colour = salon.FindDescendant<Gui.ColorItemWidget>(c => c.FindDescendantByName("price").Visible)) != null, 5));
		game.Tap(colour.FindDescendantByName("area"));
		game.Tap(salon.FindDescendantByName("button_buy"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == 90 && Logic.GameData.hero.colors[1] == 1, 5));
	}
}
