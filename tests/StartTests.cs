using System.Linq;
using Xunit;

// The start as Unity runs it: the scene's GUI and GameCore objects and the frame loop, against the
// game-server stand-in, up to the map screen; then the map's entries.
[Collection("game")]
public class StartTests
{
	private readonly GameFixture game;

	public StartTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void StartConnectsLogsInAndOpensTheMapScreen()
	{
		game.Home();
		Assert.NotNull(Gui.Map.MapForm.Get());
		Assert.NotNull(Gui.Hud.HudForm.Get());
		Assert.NotNull(Gui.Form.Query(form => form is Gui.TaskQuests.TaskQuestPanel));
	}

	[Fact]
	public void CityButtonOpensTheCityMenu()
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_city"));
		Assert.NotNull(game.Open<Gui.Map.CityButtonsForm>(5));
	}

	[Fact]
	public void CityMenuClosesOnATapBesideIt()
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_city"));
		Assert.NotNull(game.Open<Gui.Map.CityButtonsForm>(5));
		int region = Logic.GameData.curFightRegion.RegionId;
		// The map's other region (of 1 and 2), between the menu's wings.
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("fight_socket_" + (3 - region)));
		Assert.True(game.RunUntil(() => Gui.Form.Query(form => form is Gui.Map.CityButtonsForm) == null, 5));
		Assert.Equal(region, Logic.GameData.curFightRegion.RegionId);
	}

	[Fact]
	public void BannedNameGetsTheBanMessageWithItsEndAndReasonAndOkClosesIt()
	{
		game.Home();
		game.Command("name Banned");
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Gui.BanMessage ban = game.Open<Gui.BanMessage>(30);
		Assert.NotNull(ban);
		// The server's 321 goes to the enter handler's own fail handler: the ban stands alone.
		game.Settle();
		Assert.Null(Gui.Form.Query(f => f is Gui.MessageForm && f != ban));
		LitJson.JsonData kept = game.Server.heroes.Get("Banned")["ban"];
		string end = Common.TextHelper.formatDate(Logic.LogicSession.UnixTimeToDateTime((int)kept["utt"] * 1000d).ToLocalTime());
		Assert.Equal(new string[] { end, (string)kept["desc"] }, Gui.BanMessage.MessageParams);
		game.Tap(ban.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Gui.Form.Query(form => form is Gui.BanMessage) == null, 5));
		// Back to the kept hero from the login screen the ban left open.
		Gui.LoginForm login = game.Open<Gui.LoginForm>(5);
		game.Command("name");
		Assert.True(game.RunUntil(() => login.GetAge() != Gui.Widget.Age.Constructed, 30));
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.name == "Player" && Gui.Form.Query(form => form is Gui.TaskQuests.TaskQuestPanel) != null, 30));
	}

	[Fact]
	public void NewNameMakesAHeroThroughTheStyleAndNameScreens()
	{
		game.Home();
		game.Command("name Founder");
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Gui.SelectStyleForm style = game.Open<Gui.SelectStyleForm>(30);
		// The server's 318 goes to the enter handler's own fail handler: no message stands over the style screen.
		game.Settle();
		Assert.Null(Gui.Form.Query(f => f is Gui.MessageForm));
		game.Tap(style.FindDescendantByName("rock_area"));
		game.Tap(style.FindDescendantByName("button_start"));
		Gui.CreateHeroForm form = game.Open<Gui.CreateHeroForm>();
		// The ability and item that create.rnd sent for the style show on the name screen.
		Gui.ItemSlotWidget item = MailTests.W<Gui.ItemSlotWidget>(form, "slot_item");
		Gui.AbilitySlotWidget ability = MailTests.W<Gui.AbilitySlotWidget>(form, "slot_ability");
		Assert.True(game.RunUntil(() => item.ItemProto != null && ability.getData() != null));
		// A tap on the item shows its hint, which the next tap closes.
		Assert.Null(game.ExceptionLogged(() => game.Tap(item)));
		game.Tap(game.Open<Gui.ItemHintForm>(5));
		// The ability's hint (either that create.rnd draws) shows its description, or its damage from
		// the ability's data; a tap on it closes it.
		game.Tap(ability);
		Gui.AbilityHintForm hint = game.Open<Gui.AbilityHintForm>(5);
		Assert.True(game.RunUntil(() => MailTests.Texts(hint, null).Any(text => text.EndsWith("A strong kick at the enemy.</color>") || text == "Deals <color=8000>7</color> damage.")));
		game.Tap(hint);
		Assert.True(game.RunUntil(() => Gui.Form.Query(f => f is Gui.AbilityHintForm) == null));
		MailTests.W<Gui.EditBoxWidget>(form, "name_edit").EditWidget.Text = "Founder";
		Gui.ButtonWidget ok = MailTests.W<Gui.ButtonWidget>(form, "button_ok");
		Assert.True(game.RunUntil(() => ok.GetState() == Gui.ButtonWidget.State.Normal));
		int itemId = item.ItemProto.id;
		int abilityId = ability.getData().getId();
		game.Tap(ok);
		Assert.True(game.RunUntil(() => Logic.GameData.hero != null && Logic.GameData.hero.name == "Founder", 30));
		Assert.Equal((int)Logic.HeroStyle.Rock, Logic.GameData.hero.classID);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.findItemByProto(itemId) != null && Logic.GameData.hero.findAbility(abilityId) != null));
		game.Home();
		game.Command("name");
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.name == "Player", 30));
	}
}
