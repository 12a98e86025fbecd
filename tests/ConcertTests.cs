using System.Linq;
using Gui;
using Xunit;

// Concerts: the zeppelin on the map, the concert list and signing up.
[Collection("game")]
public class ConcertTests
{
	private readonly GameFixture game;

	public ConcertTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void ZeppelinShowsTheConcertsAndSignsTheHeroUp()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("zeppelin").FindDescendantByName("zeppelinButton"));
		ConcertsForm form = game.Open<ConcertsForm>();
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_normal_name").Contains("Open stage")));
		ButtonWidget enter = MailTests.W<ButtonWidget>(form, "button_enter");
		Assert.Equal("Play", enter.Text);
		game.Tap(enter);
		Assert.True(game.RunUntil(() => enter.Text == "Leave"));
		game.Settle();
	}
}
