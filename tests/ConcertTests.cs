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

	/// <summary>A concert ticket bought from the ticket bar for its rubies.</summary>
	internal static void BuyTicket(GameFixture game)
	{
		int tickets = Logic.GameData.hero.cts;
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("ticket_bar").FindDescendantByName("action_button"));
		game.Tap(game.Open<ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.cts == tickets + 1, 5));
		game.Home();
	}

	// The open stage asks for a ticket (tournaments.xml): each sign-up spends one, and with none left it is refused.
	[Fact]
	public void ZeppelinSignsTheHeroUpForATicket()
	{
		BuyTicket(game);
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("zeppelin").FindDescendantByName("zeppelinButton"));
		ConcertsForm form = game.Open<ConcertsForm>();
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_normal_name").Contains("Open stage")));
		ButtonWidget enter = MailTests.W<ButtonWidget>(form, "button_enter");
		do
		{
			int tickets = Logic.GameData.hero.cts;
			Assert.Equal("Play", enter.Text);
			game.Tap(enter);
			Assert.True(game.RunUntil(() => enter.Text == "Leave" && Logic.GameData.hero.cts == tickets - 1));
			// Leaving the concert frees the hero's place.
			game.Tap(enter);
			Assert.True(game.RunUntil(() => enter.Text == "Play"));
		}
		while (Logic.GameData.hero.cts > 0);
		game.Tap(enter);
		game.Settle();
		Assert.Equal("Play", enter.Text);
		Assert.Equal(ButtonWidget.State.Disabled, enter.GetState());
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
