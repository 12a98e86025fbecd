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
	public void NewNameMakesAHeroThroughTheStyleAndNameScreens()
	{
		game.Home();
		game.Command("name Founder");
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Gui.SelectStyleForm style = game.Open<Gui.SelectStyleForm>(30);
		// The server's 318 goes to the enter handler's own fail handler: no message stands over the style screen.
		game.Settle();
		Assert.Null(Gui.Form.Query(f => f is Gui.MessageForm));
		game.Tap(style.FindDescendantByName("button_start"));
		Gui.CreateHeroForm form = game.Open<Gui.CreateHeroForm>();
		MailTests.W<Gui.EditBoxWidget>(form, "name_edit").EditWidget.Text = "Founder";
		Gui.ButtonWidget ok = MailTests.W<Gui.ButtonWidget>(form, "button_ok");
		Assert.True(game.RunUntil(() => ok.GetState() == Gui.ButtonWidget.State.Normal));
		game.Tap(ok);
		Assert.True(game.RunUntil(() => Logic.GameData.hero != null && Logic.GameData.hero.name == "Founder", 30));
		game.Home();
		game.Command("name");
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.name == "Player", 30));
	}
}
