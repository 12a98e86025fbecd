using System.Linq;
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
	/// <summary>
	/// The map pinched out as far as it goes, as the host pinches: the right mouse button dragged down from the map's
	/// middle. The quests show on a map zoomed out (MapForm), and a fight from the HUD zooms it in on its fight button.
	/// </summary>
	internal static void PinchOut(GameFixture game)
	{
		game.Home();
		UnityEngine.Vector3 middle = new UnityEngine.Vector3(GuiScreenInfo.Width / 2f, GuiScreenInfo.Height / 2f, 0);
		for (int step = 0; step <= 20; step++)
		{
			UnityEngine.Input.mousePosition = middle - new UnityEngine.Vector3(0, step * GuiScreenInfo.Height / 40f, 0);
			UnityEngine.Input.SetMouseButton(1, true);
			UnityEngine.PlayerLoop.RunFrame();
		}
		UnityEngine.Input.SetMouseButton(1, false);
		game.Settle();
	}

	private static string Bar(string name)
	{
		return MailTests.W<TextWidget>(Gui.Hud.HudForm.Get().FindDescendantByName(name), "value_label").Text;
	}

	// Region 2, tapped on the map, gets its fight button, which opens its info with the images it shows all there;
	// region 2 is also picked by a tap on the map beside where the closed rules stood, under the HUD's offers.
	[Fact]
	public void FightButtonOfTheCurrentRegionOpensTheRegionsInfo()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("fight_socket_2"));
		Gui.Map.FightButtonWidget button = null;
		Assert.True(game.RunUntil(() => (button = Gui.Map.FightButtonSocket.GetActiveFightButton()) != null && Logic.GameData.curFightRegion.RegionId == 2, 5));
		int logged = game.Logged.Count;
		game.Tap(button.Fight);
		RegionInfoForm form = game.Open<RegionInfoForm>(5);
		Assert.NotNull(form);
		game.Settle();
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("not found!"));
		Logic.RegionData region = Logic.GameData.getRegion(Logic.GameData.curFightRegion.RegionId);
		Assert.Equal(Common.TextManager.Singleton.GetText(region.name), MailTests.W<TextWidget>(form, "label_title").Text);
		Assert.Contains(region.top[0].name, MailTests.W<TextWidget>(MailTests.W<RegionInfoItemWidget>(form, "player_1"), "label_group_name").Text);
		// The owner band (none), the band's next reward for map_bonuses.xml's day and the heroes' stars.
		Assert.Equal("Held by: none", MailTests.W<TextWidget>(form, "owner_group_name").Text);
		Assert.Equal("Next band reward: +1 stars for 1 d", MailTests.W<TextWidget>(form, "label_group_reward").Text);
		Assert.StartsWith("Reward for the best heroes: 50 ", MailTests.W<TextWidget>(form, "label_reward_stars").Text);
		// The map rules open on their first page; a tap beside them, on the map left of them, closes them.
		game.Tap(form.FindDescendantByName("button_info"));
		RulesFormBase rules = game.Open<RulesFormBase>(5);
		Assert.Equal(Common.TextManager.Singleton.GetText("MAP_RULES_PAGE_1"), ((TextWidget)MailTests.W<SwitchWidget>(rules, "pages_switch").FirstActiveChild).Text);
		Geom2d.Vector beside = new Geom2d.Vector(100, 240);
		Assert.False(rules.FindDescendantByName("form_anchor").ScreenRect.Contains(beside));
		game.Settle();
		game.Click(beside);
		Assert.True(game.RunUntil(() => Gui.Form.Query(f => f is RulesFormBase) == null, 5));
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("fight_socket_1"));
		Assert.True(game.RunUntil(() => Logic.GameData.curFightRegion.RegionId == 1, 5));
		// The same tap on the map, under the HUD's two special offers (soff.list), picks region 2: an offer's widget
		// is no bigger than its button.
		Assert.Equal(2, Gui.Hud.HudForm.Get().SelectDescendants<Gui.Hud.SpecialOfferButtonWidget>(b => b.Visible).Count);
		game.Settle();
		game.Click(beside);
		Assert.True(game.RunUntil(() => Logic.GameData.curFightRegion.RegionId == 2, 5));
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("fight_socket_1"));
		Assert.True(game.RunUntil(() => Logic.GameData.curFightRegion.RegionId == 1, 5));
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
				// A tap beside the studio's widgets steps back to the map.
				game.Tap(game.OpenStudio().FindDescendantByName("hero_area"));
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
		// With no fight left the fights bar counts down to the next: a license first.
		if (Logic.GameData.hero.fights == 0)
			BattleTests.BuyLicense(game);
		game.Home();
		ShopTests.Buy(game, game.OpenFromCity<Gui.CityShopForm>("btn_shop"), 2001, 30);
		game.Home();
		Logic.HeroData hero = Logic.GameData.hero;
		var cash = (Gui.Hud.CashBarWidget)Gui.Hud.HudForm.Get().FindDescendantByName("cash_bar");
		Assert.True(game.RunUntil(() => Bar("cash_bar") == Logic.GameRender.FormatAsMoney(hero.money, cash.getMaxVisualLength()), 5));
		Assert.Equal(hero.energy + "/" + hero.max_enrg, Bar("energy_bar"));
		Assert.Equal(hero.fights + "/" + hero.ftmx, Bar("fights_bar"));
	}

	// After fights the energy and fights come back one a period: the game left and resumed when the next is due on
	// the server's clock brings it to its bar; a new login keeps them, and the energy hint counts down to the next.
	[Fact]
	public void EnergyAndFightsComeBackOneAPeriodAndStayAfterALogin()
	{
		Logic.HeroData hero = Logic.GameData.hero;
		Logic.NotificationData hints = Logic.GameData.notificationData;
		while (hero.energy >= hero.max_enrg || hero.fights >= hero.ftmx)
			BattleTests.WinNpcFight(game);
		// The energy hint counts down to the next one.
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("energy_bar").FindDescendantByName("hint_area_tap"));
		CommonHintForm hint = game.Open<CommonHintForm>(5);
		System.Func<string> countdown = () => MailTests.Texts(hint, null).Single(text => text.Contains("+1"));
		string first = countdown();
		Assert.Contains(" min ", first);
		Assert.True(game.RunUntil(() => countdown() != first, 3));
		game.Home();
		try
		{
			int energy = hero.energy;
			LeaveUntil(hints.restoreEnergyTime + hints.restoreEnergyPeriod);
			Assert.True(game.RunUntil(() => Bar("energy_bar") == energy + 1 + "/" + hero.max_enrg, 5));
			int fights = hero.fights;
			LeaveUntil(hints.restoreFightsTime + hints.restoreFightsPeriod);
			Assert.True(game.RunUntil(() => Bar("fights_bar") == fights + 1 + "/" + hero.ftmx, 5));
			string[] bars = { Bar("energy_bar"), Bar("fights_bar") };
			game.Restart();
			game.Home();
			Assert.Equal(bars, new[] { Bar("energy_bar"), Bar("fights_bar") });
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
		}
		game.Restart();
		game.Home();
	}

	/// <summary>The game left until that time on the server's clock (unix seconds, the stand-in's clock moved there) and resumed.</summary>
	private static void LeaveUntil(long time)
	{
		GameServer.GameHandler.Moved += time * 1000L - GameServer.GameHandler.Now();
		UnityEngine.PlayerLoop.SendApplicationPause(true);
		UnityEngine.PlayerLoop.SendApplicationPause(false);
	}

	// Each HUD bar's hint opens on a tap, with the images it shows all there.
	[Fact]
	public void EachBarsHintOpensWithItsImages()
	{
		game.Home();
		int logged = game.Logged.Count;
		foreach (string bar in new[] { "hero_bar", "cash_bar", "energy_bar", "fights_bar", "gems_bar", "stars_bar", "vip_bar", "ticket_bar" })
		{
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName(bar).FindDescendantByName("hint_area_tap"));
			Assert.True(game.RunUntil(() => Form.Query(form => form is CommonHintForm) != null, 5), bar);
			game.Home();
		}
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("not found!"));
	}
}
