using Xunit;

// The city's shop and salon: the lists the server sends, buying and selling; the hero's money,
// items and look follow the server's replies.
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
