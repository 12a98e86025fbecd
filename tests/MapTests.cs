using Gui;
using Xunit;

// The map screen and the HUD over it: a region's fight button, the region's info and the map rules,
// the hero's money, energy and fights on the HUD's bars.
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
		// The owner band (none), the band's next reward for map_bonuses.xml's day and the heroes' stars.
		Assert.Equal("Held by: none", MailTests.W<TextWidget>(form, "owner_group_name").Text);
		Assert.Equal("Next band reward: +1 stars for 1 d", MailTests.W<TextWidget>(form, "label_group_reward").Text);
		Assert.StartsWith("Reward for the best heroes: 50 ", MailTests.W<TextWidget>(form, "label_reward_stars").Text);
		// The map rules open on their first page.
		game.Tap(form.FindDescendantByName("button_info"));
		RulesFormBase rules = game.Open<RulesFormBase>(5);
		Assert.Equal(Common.TextManager.Singleton.GetText("MAP_RULES_PAGE_1"), ((TextWidget)MailTests.W<SwitchWidget>(rules, "pages_switch").FirstActiveChild).Text);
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
