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

		// Leaving the concert frees the hero's place.
		game.Tap(enter);
		Assert.True(game.RunUntil(() => enter.Text == "Play"));
		game.Settle();
	}

	[Fact]
	public void GroupConcertsResultsOpenFromItsZeppelin()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("zeppelin").FindDescendantByName("zeppelinButton"));
		ConcertsForm form = game.Open<ConcertsForm>();
		ZeppelinModeWidget zeppelin = null;
		Assert.True(game.RunUntil(() => (zeppelin = form.FindDescendant<ZeppelinModeWidget>(z => z.getData() != null && z.getData().isGroup())) != null));
		game.Tap(zeppelin.FindDescendantByName("button_enter"));
		ResultsForm results = game.Open<ResultsForm>();
		Assert.NotNull(results);
		// The band's place at the top of the list.
		Assert.True(game.RunUntil(() => MailTests.Texts(results, "label_name").Contains("The Roadies")));
		game.Home();
	}
}
