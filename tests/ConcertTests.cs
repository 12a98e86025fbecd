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

	/// <summary>A concert ticket bought from the ticket bar for its rubies (the day's free ticket, when the bar offers it, taken first).</summary>
	internal static void BuyTicket(GameFixture game)
	{
		Form dialog;
		do
		{
			int tickets = Logic.GameData.hero.cts;
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("ticket_bar").FindDescendantByName("action_button"));
			dialog = null;
			Assert.True(game.RunUntil(() => (dialog = Form.Query(f => (f is ShopBuyMessageForm || f is MessageForm) && f.GetAge() == Widget.Age.Constructed)) != null, 5));
			game.Tap(dialog.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Logic.GameData.hero.cts == tickets + 1, 5));
			game.Home();
		}
		while (!(dialog is ShopBuyMessageForm));
	}

	/// <summary>The hero's tickets spent on the open stage, a sign-up each (leaving frees the place).</summary>
	internal static void SpendTickets(GameFixture game)
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("zeppelin").FindDescendantByName("zeppelinButton"));
		ConcertsForm form = game.Open<ConcertsForm>();
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_normal_name").Contains("Open stage")));
		ButtonWidget enter = MailTests.W<ButtonWidget>(form, "button_enter");
		while (Logic.GameData.hero.cts > 0)
		{
			int tickets = Logic.GameData.hero.cts;
			game.Tap(enter);
			Assert.True(game.RunUntil(() => enter.Text == "Leave" && Logic.GameData.hero.cts == tickets - 1));
			game.Tap(enter);
			Assert.True(game.RunUntil(() => enter.Text == "Play"));
		}
		game.Home();
	}

	// From level 4, with no ticket left, a new day's login offers the free ticket, which the ticket bar's Take gives;
	// once a day: with it spent, another login that day offers none (the bar sells, and counts down to the next day).
	[Fact]
	public void FreeTicketIsOfferedFromLevelFourAndTakenOnceADay()
	{
		BattleTests.ReachLevel(game, 4);
		SpendTickets(game);
		try
		{
			GameServer.GameHandler.Moved = 86400000L;
			game.Restart();
			game.Home();
			Assert.True(game.RunUntil(() => Logic.GameData.hasFreeTicket, 10));
			// A day on, the push messages prompt asks again (once); it is closed first.
			game.RunUntil(() => Form.Query(f => f is ConfirmDialogForm) != null, 5);
			game.Home();
			Widget bar = Gui.Hud.HudForm.Get().FindDescendantByName("ticket_bar");
			game.Tap(bar.FindDescendantByName("action_button"));
			MessageForm offer = game.Open<MessageForm>(5);
			Assert.Equal("You have a free concert ticket today.", MailTests.Texts(offer, "label_text").Single());
			game.Tap(offer.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Logic.GameData.hero.cts == 1 && !Logic.GameData.hasFreeTicket, 5));
			Assert.Equal("1", MailTests.Texts(bar, "value_label").Single());

			SpendTickets(game);
			game.Restart();
			game.Home();
			Assert.False(game.RunUntil(() => Logic.GameData.hasFreeTicket, 5));
			Assert.NotEqual("0", MailTests.Texts(bar = Gui.Hud.HudForm.Get().FindDescendantByName("ticket_bar"), "value_label").Single());
			game.Tap(bar.FindDescendantByName("action_button"));
			Assert.NotNull(game.Open<ShopBuyMessageForm>(5));
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
			game.Restart();
			game.Home();
		}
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
