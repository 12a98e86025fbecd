using Xunit;

// The main tutorial group a new hero goes through on the map screen, to its completion form.
[Collection("game")]
public class TutorialTests
{
	private readonly GameFixture game;

	public TutorialTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void NewHeroGoesThroughTheMainTutorialToItsCompletion()
	{
		game.NewHero("Learner");
		try
		{
			// The map screen starts the group: its first message, then the last, which sends update.tf and lets
			// the completion form it brings open; a tap on that message ends the group, and the form stays.
			Gui.TutorialForm tutorial = game.Open<Gui.TutorialForm>(30);
			Assert.True(game.RunUntil(() => tutorial.FindDescendantByName("button_next") != null, 10));
			game.Tap(tutorial.FindDescendantByName("button_next"));
			Gui.TutorialCompleteForm complete = game.Open<Gui.TutorialCompleteForm>(10);
			Assert.True(Logic.GameData.hero.checkConversionFlag(Logic.Tutorial.getConversionIdByName("main_tutorial")));
			game.Tap(tutorial.FindDescendantByName("button_next"));
			Assert.True(game.RunUntil(() => tutorial.GetAge() != Gui.Widget.Age.Constructed, 5));
			Assert.Equal(Gui.Widget.Age.Constructed, complete.GetAge());
		}
		finally
		{
			game.Home();
			game.Restart();
		}
	}
}
