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
}
