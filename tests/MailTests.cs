using System.Linq;
using Gui;
using Logic;
using Xunit;

// Mail, notepad and friends: the notepad button, the mail list, letters, friends and enemies.
[Collection("game")]
public class MailTests
{
	private readonly GameFixture game;

	public MailTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>The widget of that name under the root.</summary>
	internal static T W<T>(Widget root, string name) where T : Widget
	{
		return (T)root.FindDescendantByName(name);
	}

	/// <summary>The texts of the shown text widgets of that name (of any name when null) under the root.</summary>
	internal static string[] Texts(Widget root, string name)
	{
		System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
		System.Action<Widget> walk = null;
		walk = w =>
		{
			if (!w.Visible)
				return;
			if ((name == null || w.Name == name) && w is TextWidget)
				texts.Add(((TextWidget)w).Text);
			foreach (Widget child in w.ChildList)
				walk(child);
		};
		walk(root);
		return texts.ToArray();
	}

	private NotepadForm OpenTab(string tag)
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
		NotepadForm form = game.Open<NotepadForm>();
		game.Tap(W<ButtonGroupWidget>(form, "button_tabs").Buttons.First(b => b.Tag == tag));
		return form;
	}

	[Fact]
	public void NotepadShowsTheLettersOfTheMailList()
	{
		NotepadForm form = OpenTab("all");
		Assert.True(game.RunUntil(() => Texts(form, "label_mail_desc").Length == 3));
		string[] letters = Texts(form, "label_mail_desc");
		Assert.Contains("You challenged", letters[0]);
		Assert.Contains("Rocky", letters[0]);
		Assert.Equal("Welcome: The stage is yours.", letters[1]);
	}

	[Fact]
	public void FriendsAndEnemiesAreListedAndRemoved()
	{
		NotepadForm form = OpenTab("fnds");
		Assert.True(game.RunUntil(() => Texts(form, "label_friend_name").Any(t => t.Contains("Rocky"))));
		game.Tap(form.FindDescendantByName("button_friend_delete"));
		Assert.True(game.RunUntil(() => GameData.getFriendsCount() == 0));
		game.Settle();

		game.Tap(W<ButtonGroupWidget>(form, "button_tabs").Buttons.First(b => b.Tag == "enms"));
		Assert.True(game.RunUntil(() => Texts(form, "label_enemy_name").Any(t => t.Contains("Slick"))));
		int enemies = GameData.getEnemiesCount();
		game.Tap(form.FindDescendantByName("button_enemy_delete"));
		Assert.True(game.RunUntil(() => GameData.getEnemiesCount() == enemies - 1));
		game.Settle();
	}

	// Taps on the add form's name and background stay on it: Rocky's studio (from his letter) stays under it,
	// and Rocky, ticked there, is added as a friend.
	[Fact]
	public void AddFormTakesTheTapsOnItsArea()
	{
		NotepadForm notepad = OpenTab("all");
		Assert.True(game.RunUntil(() => Texts(notepad, "label_mail_desc").Any(t => t.Contains("Rocky"))));
		game.TapLink(notepad.FindDescendant<TextWidget>(t => t.Visible && t.Name == "label_mail_desc" && t.Text.Contains("Rocky")), "hero_id");
		StudioForm studio = game.Open<StudioForm>(10);
		Widget note = null;
		Assert.True(game.RunUntil(() => (note = studio.FindDescendant<Gui.Studio.ActionsPanel.AddNoteWidget>(w => w.GetHeroData() != null)) != null));
		game.Tap(note);
		AddNotepadForm add = game.Open<AddNotepadForm>(5);
		Widget name = add.FindDescendantByName("label_name");
		game.Click(name.ScreenRect.Center);
		// The background left of the add button, clear of the form's other widgets.
		Geom2d.Rect area = name.Parent.ScreenRect;
		game.Click(new Geom2d.Vector(area.X + area.Width / 8, area.Y + area.Height * 9 / 10));
		game.Settle();
		Assert.Same(studio, MainForm.Current);
		Assert.Same(add, Form.Query(f => f is AddNotepadForm || f is MainForm));
		int friends = GameData.getFriendsCount();
		game.Tap(add.FindDescendantByName("checkbox_friend"));
		game.Tap(add.FindDescendantByName("button_add"));
		Assert.True(game.RunUntil(() => GameData.getFriendsCount() == friends + 1, 5));
		game.Home();
	}

	private NewMailForm NewLetter(string addressee)
	{
		game.Tap(OpenTab("all").FindDescendantByName("button_mail_create"));
		NewMailForm form = game.Open<NewMailForm>();
		game.Type(W<EditBoxWidget>(form, "editbox_addressee"), addressee);
		return form;
	}

	// A letter to Rocky, whom the server knows, is sent; one too short stays, one to a name no hero has is refused.
	[Fact]
	public void NewLetterIsSentOrRefusedWhenTooShortOrToNoHero()
	{
		NewMailForm form = NewLetter("Rocky");
		game.Type(W<EditBoxWidget>(form, "editbox_message"), "Hi");
		game.Tap(form.FindDescendantByName("button_send"));
		MessageForm warning = game.Open<MessageForm>();
		Assert.Equal("The letter is too short.", Texts(warning, "label_text").Single());
		game.Tap(warning.FindDescendantByName("button_ok"));

		game.Type(W<EditBoxWidget>(form, "editbox_message"), ", let's play together.");
		game.Tap(form.FindDescendantByName("button_send"));
		Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm && Texts(f, "label_text").Contains("Your letter has been sent.")) != null));

		form = NewLetter("Nobody");
		game.Type(W<EditBoxWidget>(form, "editbox_message"), "Hi, let's play together.");
		game.Tap(form.FindDescendantByName("button_send"));
		Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm && Texts(f, "label_text").Contains("This hero is not valid.")) != null));
		game.Home();
	}

	/// <summary>A message the server pushes to the game session.</summary>
	internal static void Push(GameFixture game, string cmd, string json)
	{
		foreach (GameServer.Session session in game.Server.Sessions())
			if (session.zone != GameServer.Session.ChatZone)
				session.Reply(cmd, LitJson.JsonMapper.ToObject(json));
	}

	// An important letter unread (the kept hero's mark of it read lowered, as a new hero has none) is offered by the
	// HUD's notepad button after a login and shown; once read, the button opens the notepad, after a new login too.
	[Fact]
	public void ImportantLetterIsOfferedByTheNotepadButtonWhileUnread()
	{
		LitJson.JsonData hero = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone).hero;
		hero.Remove("iml_read");
		try
		{
			game.Restart();
			game.Home();
			Assert.True(game.RunUntil(() => GameData.importantMailCount == 1));
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
			ImportantMailForm form = game.Open<ImportantMailForm>();
			Assert.True(game.RunUntil(() => Texts(form, "label_message").Any(t => t.EndsWith("Tour news: A new tour starts today."))));
			Assert.True(game.RunUntil(() => GameData.importantMailCount == 0));
			game.Restart();
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
			Assert.NotNull(game.Open<NotepadForm>());
		}
		finally
		{
			hero["iml_read"] = 1;
		}
		game.Home();
	}

	// A fight's letter last among the important ones is not shown; paging onto it still leaves Next disabled.
	[Fact]
	public void ImportantLettersPageNoFurtherThanTheLast()
	{
		game.Home();
		Push(game, "mail.imc", "{\"total\": 2}");
		Assert.True(game.RunUntil(() => GameData.importantMailCount == 2));
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
		ImportantMailForm form = game.Open<ImportantMailForm>();
		try
		{
			Assert.True(game.RunUntil(() => GameData.importantMailCount == 0));
			Push(game, "mail.iml", "{\"list\": [{\"type\": 3, \"tm\": 1700000300, \"im\": true, \"desc\": {\"t\": 35, \"tit\": \"Stage news\", \"msg\": \"Two letters.\"}}, "
				+ "{\"type\": 1, \"tm\": 1700000400, \"im\": true, \"desc\": {\"t\": 1, \"bid\": 0, \"n\": \"Rocky\", \"hid\": 2, \"money\": 25, \"at\": true, \"wr\": true}}], \"count\": 2}");
			Assert.True(game.RunUntil(() => Texts(form, "label_message").Any(t => t.EndsWith("Stage news: Two letters."))));
			ButtonWidget next = W<ButtonWidget>(form, "button_next");
			game.Tap(next);
			Assert.True(game.RunUntil(() => next.GetState() == ButtonWidget.State.Disabled, 2));
		}
		finally
		{
			game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone).hero["iml_read"] = 1;
			Push(game, "mail.imc", "{\"total\": 0}");
			Assert.True(game.RunUntil(() => GameData.importantMailCount == 0));
		}
		game.Home();
	}

	[Fact]
	public void AwaySummaryCountsUpTheIncome()
	{
		game.Home();
		// The session spawns the summary once the main tutorial is over, which has no data here.
		AttackInfoForm.StartSession(new OfflineActivitySummary { incs = 10, inct = 20, incw = 5 }, GameData.hero.money);
		AttackInfoForm.StopSession();
		AttackInfoForm form = Widget.Spawn<AttackInfoForm>();
		game.Tap(form.FindDescendantByName("touch_consumer"));
		Assert.True(game.RunUntil(() => W<TextWidget>(form, "label_amount_total").Text == GameRender.FormatAsMoney(35)));
		game.Tap(form.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Form.Query(f => f is AttackInfoForm) == null));
	}

	/// <summary>The revenge form of the letter's revenge button, Slick (who beat the hero) against the hero, with Rocky of the band along.</summary>
	private RevengeForm Revenge()
	{
		NotepadForm notepad = OpenTab("all");
		Widget revenge = null;
		Assert.True(game.RunUntil(() => (revenge = notepad.FindDescendant<ButtonWidget>(b => b.Name == "button_mail_revenge" && b.Visible)) != null));
		game.Tap(revenge);
		RevengeForm form = game.Open<RevengeForm>();
		Assert.True(game.RunUntil(() => Texts(form.FindDescendantByName("hero_slot"), "label_name").Single().Contains(GameData.hero.name)
			&& ((RevengeHeroSlotWidget)form.FindDescendantByName("enemy_slot")).heroData?.id == 3
			&& Texts(form.FindDescendantByName("enemy_slot"), "label_name").Single().Contains("Slick")));
		game.Tap(form.FindDescendant<RevengeHeroSlotWidget>(s => s.groupMember != null && s.groupMember.n == "Rocky").FindDescendantByName("hero_button"));
		return form;
	}

	// The revenge of one member costs the stars and energy its button shows (80 and 1): with fewer
	// stars it is refused; with stars exchanged for rubies it fights Slick and takes them.
	[Fact]
	public void RevengeLetterFightsItsSenderForTheStarsShown()
	{
		GroupTests.SetBand(game, true);
		// Fewer stars on the server, which a new login brings; the kept stars back after.
		LitJson.JsonData kept = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone).KeptHeader;
		int had = (int)kept["stars"];
		kept["stars"] = 79;
		try
		{
			game.Restart();
			game.Tap(Revenge().FindDescendantByName("button_revenge"));
			Assert.Equal("Not enough stars.", Texts(game.Open<MessageForm>(), "label_text").Single());
		}
		finally
		{
			kept["stars"] = had;
			game.Restart();
		}

		BankTests.StarsFor(game, 80);
		BankTests.BuyDrink(game);
		RevengeForm form = Revenge();
		Assert.StartsWith("Revenge for 80<nbsp0>", ((ButtonWidget)form.FindDescendantByName("button_revenge")).Text);
		int stars = GameData.hero.stars, energy = GameData.hero.energy;
		game.Tap(form.FindDescendantByName("button_revenge"));
		BattleArenaForm arena = game.Open<BattleArenaForm>();
		Assert.True(game.RunUntil(() => W<TextWidget>(arena, "start_message_right").Text == "Slick" && GameData.hero.stars == stars - 80 && GameData.hero.energy == energy - 1));
		game.Home();
	}

	[Fact]
	public void NewsTabShowsTheNewsWithItsDate()
	{
		NotepadForm form = OpenTab("news");
		Assert.True(game.RunUntil(() => Texts(form, "label_news_title").Contains("The tour starts")));
		Assert.Contains("01.12.2026", Texts(form, "label_news_time"));
	}
}
