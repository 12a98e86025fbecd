using Gui;
using Xunit;

// The map screen and the HUD over it: a region's fight button and the region's info, the hero's
// money, energy and fights on the HUD's bars.
[Collection("game")]
public class MapTests
{
	private readonly GameFixture game;

	public MapTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>The text the HUD's bar of that name shows.</summary>
	private static string Bar(string name)
	{
		return MailTests.W<TextWidget>(Gui.Hud.HudForm.Get().FindDescendantByName(name), "value_label").Text;
	}

	[Fact]
	public void FightButtonOfTheCurrentRegionOpensTheRegionsInfo()
	{
		game.Home();
		Gui.Map.FightButtonWidget button = null;
		Assert.True(game.RunUntil(() => (button = Gui.Map.FightButtonSocket.GetActiveFightButton()) != null));
		game.Tap(button.Fight);
		RegionInfoForm form = game.Open<RegionInfoForm>(5);
		Assert.NotNull(form);
		Logic.RegionData region = Logic.GameData.getRegion(Logic.GameData.curFightRegion.RegionId);
		Assert.Equal(Common.TextManager.Singleton.GetText(region.name), MailTests.W<TextWidget>(form, "label_title").Text);
		Assert.Contains(region.top[0].name, MailTests.W<TextWidget>(MailTests.W<RegionInfoItemWidget>(form, "player_1"), "label_group_name").Text);
	}

	// Back on the map from the studio, the map asks for its regions again (without tops within a
	// minute of the last time) and gets them.
	[Fact]
	public void ReturningToTheMapGetsItsRegions()
	{
		bool untopped = false, got = false, failed = false;
		UnityEngine.Application.LogCallback seen = (text, stack, type) =>
		{
			untopped |= text.StartsWith("[ Sending ]") && text.Contains("\"c\":\"map.map\"") && text.Contains("\"top\":false");
			got |= untopped && text == "[INCOMING event]: map.map";
			failed |= text.Contains("map.map.fail");
		};
		UnityEngine.Application.logMessageReceived += seen;
		try
		{
			for (int i = 0; i < 2 && !got && !failed; i++)
			{
				game.Home();
				game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_studio"));
				// A tap beside the studio's widgets steps back to the map.
				game.Tap(game.Open<Gui.StudioForm>(5).FindDescendantByName("hero_area"));
				game.RunUntil(() => got || failed, 5);
			}
			Assert.False(failed);
			Assert.True(got);
		}
		finally
		{
			UnityEngine.Application.logMessageReceived -= seen;
		}
		game.Home();
	}

	[Fact]
	public void HudShowsMoneyEnergyAndFightsAndTheMoneyAPurchaseLeaves()
	{
		Logic.GameData.hero.money = 100;
		game.Home();
		Gui.CityShopForm shop = game.OpenFromCity<Gui.CityShopForm>("btn_shop");
		game.Tap(shop.FindDescendantByName("btn_weapon"));
		ShopSlotWidget slot = null;
		Assert.True(game.RunUntil(() => (slot = shop.FindDescendant<ShopSlotWidget>(s => s.Proto != null && s.Proto.id == 2001)) != null, 5));
		game.Tap(slot.buyButton);
		game.Tap(game.Open<ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == 70, 5));
		game.Home();
		Logic.HeroData hero = Logic.GameData.hero;
		Assert.True(game.RunUntil(() => Bar("cash_bar") == "70", 5));
		Assert.Equal(hero.energy + "/" + hero.max_enrg, Bar("energy_bar"));
		Assert.Equal(hero.fights + "/" + hero.ftmx, Bar("fights_bar"));
	}
}
