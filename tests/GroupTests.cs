using System.Linq;
using Gui;
using Logic;
using LitJson;
using Xunit;

// Bands: the band button, the band screen and its board, disbanding, another band's page.
[Collection("game")]
public class GroupTests
{
	private readonly GameFixture game;

	public GroupTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>
	/// The server accepts the hero's join request (or removes the hero): the group change push, and the band in the
	/// hero's header as the server keeps it, which its later hero changes name.
	/// </summary>
	internal static void SetBand(GameFixture game, bool member)
	{
		game.Home();
		if ((GameData.hero.grId == 3001) == member)
			return;
		GameServer.Session session = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone);
		JsonData header = session.KeptHeader;
		header["grId"] = member ? 3001 : 0;
		header["gr"] = member ? "The Roadies" : "";
		session.hero["header"] = header;
		JsonData change = new JsonData();
		change["_t"] = 11;
		change["type"] = "groupChg";
		change["gid"] = 3001;
		if (member)
			change["gr"] = game.Server.ReplyData("group.info")["3001"];
		else
			change["rm"] = true;
		MailTests.Push(game, "change.hero", change.ToJson());
		Assert.True(game.RunUntil(() => (GameData.hero.grId == 3001) == member));
		game.Home();
	}

	private T OpenBandScreen<T>() where T : Form
	{
		game.Home();
		return game.OpenFromCity<T>("btn_group");
	}

	private void Tab(GroupForm form, string tag)
	{
		game.Tap(MailTests.W<ButtonGroupWidget>(form, "button_tabs").Buttons.First(b => b.Tag == tag));
	}

	/// <summary>The bands' rating's row of that band, once listed, tapped; then the band's picture.</summary>
	private static void OpenFromRating(GameFixture game, RatingForm rating, string band)
	{
		Widget row = null;
		// The list is drawn again when the server's rating comes: the row is taken after.
		game.Settle();
		Assert.True(game.RunUntil(() => (row = rating.FindDescendant<RatingItemWidget>(r => r.worldVisible && MailTests.Texts(r, "label_group_groupname").Any(t => t.Contains(band)))) != null));
		game.Tap(row.FindDescendantByName("touch_area"));
		Assert.True(game.RunUntil(() => MailTests.Texts(rating, "label_groupname").Contains(band)));
		game.Tap(rating.FindDescendantByName("group_touch"));
	}

	/// <summary>The hero's level and stars for the test, as the server's hero changes would set them.</summary>
	private static System.Action Raise(int level, int stars)
	{
		HeroData hero = GameData.hero;
		int oldLevel = hero.lvl, oldStars = hero.stars;
		// The stored level follows, so that no level-up is shown.
		hero.lvl = GameData.storedHeroData.level = level;
		hero.stars = stars;
		return () => { hero.lvl = GameData.storedHeroData.level = oldLevel; hero.stars = oldStars; };
	}

	[Fact]
	public void BandButtonWithoutBandOffersToFoundOneFromLevelSeven()
	{
		SetBand(game, false);
		// Below level 7 (other tests' fights may have raised the hero's).
		System.Action restore = Raise(6, GameData.hero.stars);
		try
		{
			GroupNewForm form = OpenBandScreen<GroupNewForm>();
			game.Tap(form.FindDescendantByName("button_create"));
			Assert.Equal("A band can be founded from level 7.", MailTests.Texts(game.Open<MessageForm>(), "label_text").Single());
		}
		finally
		{
			restore();
		}
	}

	[Fact]
	public void LevelSevenHeroFoundsABandWithATypedNameThatStaysItsBand()
	{
		SetBand(game, false);
		System.Action restore = Raise(7, 600);
		int founded = 0;
		try
		{
			GroupNewForm start = OpenBandScreen<GroupNewForm>();
			game.Tap(start.FindDescendantByName("button_create"));
			GroupCreationForm form = game.Open<GroupCreationForm>();
			EditBoxWidget name = MailTests.W<EditBoxWidget>(form, "editbox_group_name");
			TextWidget status = MailTests.W<TextWidget>(form, "label_status");

			// No name: the server refuses the founding and the hero stays without a band.
			game.Tap(form.FindDescendantByName("button_action"));
			Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm) != null));
			Assert.Equal(0, GameData.hero.grId);
			game.Home();

			game.Tap(OpenBandScreen<GroupNewForm>().FindDescendantByName("button_create"));
			form = game.Open<GroupCreationForm>();
			name = MailTests.W<EditBoxWidget>(form, "editbox_group_name");
			status = MailTests.W<TextWidget>(form, "label_status");
			game.Type(name, "X");
			Assert.True(game.RunUntil(() => status.Visible && status.TextId == "GROUP_NAME_STATUS_INVALID"));
			game.Type(name, "-Men");
			Assert.True(game.RunUntil(() => status.TextId == "GROUP_NAME_STATUS_AVAILABLE"));
			game.Tap(form.FindDescendantByName("button_action"));
			Assert.True(game.RunUntil(() => GameData.hero.gr == "X-Men"));
			founded = GameData.hero.grId;
			GroupForm band = game.Open<GroupForm>();
			Assert.True(game.RunUntil(() => MailTests.Texts(band, "label_group_name_caption").SequenceEqual(new[] { "X-Men" })));

			// The hero changes of a concert ticket bought after leave the band the hero's.
			ConcertTests.BuyTicket(game);
			band = OpenBandScreen<GroupForm>();
			Assert.True(game.RunUntil(() => MailTests.Texts(band, "label_group_name_caption").SequenceEqual(new[] { "X-Men" })));
			// And so does a new login.
			game.Restart();
			band = OpenBandScreen<GroupForm>();
			Assert.True(game.RunUntil(() => MailTests.Texts(band, "label_group_name_caption").SequenceEqual(new[] { "X-Men" })));
		}
		finally
		{
			restore();
			if (founded != 0 && GameData.hero.grId == founded)
				Disband(game);
		}
	}

	/// <summary>
	/// The hero founds a band of that name from the band button, at level 7 reached by fights and with the
	/// founding's stars, exchanged for rubies if short; its id.
	/// </summary>
	internal static int Found(GameFixture game, string name)
	{
		BattleTests.ReachLevel(game, 7);
		BankTests.StarsFor(game, 600);
		game.Home();
		game.Tap(game.OpenFromCity<GroupNewForm>("btn_group").FindDescendantByName("button_create"));
		GroupCreationForm form = game.Open<GroupCreationForm>();
		TextWidget status = MailTests.W<TextWidget>(form, "label_status");
		game.Type(MailTests.W<EditBoxWidget>(form, "editbox_group_name"), name);
		Assert.True(game.RunUntil(() => status.TextId == "GROUP_NAME_STATUS_AVAILABLE"));
		game.Tap(form.FindDescendantByName("button_action"));
		Assert.True(game.RunUntil(() => GameData.hero.gr == name));
		return GameData.hero.grId;
	}

	/// <summary>The leader disbands the band from its manage tab (a band with other members asks once more).</summary>
	internal static void Disband(GameFixture game)
	{
		game.Home();
		GroupForm form = game.OpenFromCity<GroupForm>("btn_group");
		game.Tap(MailTests.W<ButtonGroupWidget>(form, "button_tabs").Buttons.First(b => b.Tag == "manage"));
		game.Tap(form.FindDescendantByName("button_leave"));
		MessageForm warning = game.Open<MessageForm>();
		game.Tap(warning.FindDescendantByName("button_ok"));
		if (form.group().members?.Count > 1)
		{
			Form again = null;
			Assert.True(game.RunUntil(() => (again = Form.Query(f => f is MessageForm && f != warning)) != null));
			game.Tap(again.FindDescendantByName("button_ok"));
		}
		Assert.True(game.RunUntil(() => GameData.hero.grId == 0));
	}

	/// <summary>From the band button's join, the band's page from the bands' rating, and a letter to its leader.</summary>
	internal static void AskToJoin(GameFixture game, string band)
	{
		game.Home();
		game.Tap(game.OpenFromCity<GroupNewForm>("btn_group").FindDescendantByName("button_join"));
		OpenFromRating(game, game.Open<RatingForm>(), band);
		GroupForm page = game.Open<GroupForm>();
		Assert.True(game.RunUntil(() => MailTests.Texts(page, "label_group_name_caption").SequenceEqual(new[] { band })));
		game.Tap(page.FindDescendantByName("button_join"));
		NewMailForm letter = game.Open<NewMailForm>();
		game.Type(MailTests.W<EditBoxWidget>(letter, "editbox_message"), "I play drums.");
		game.Tap(letter.FindDescendantByName("button_send"));
	}

	[Fact]
	public void HeroAsksToJoinFromTheBandsRatingAndTheLeaderAcceptsARequest()
	{
		SetBand(game, false);
		System.Action restore = Raise(4, 0);
		try
		{
			AskToJoin(game, "The Rivals");
			GameServer.Session session = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone);
			Assert.True(game.RunUntil(() => session.hero.ContainsKey("band_requests") && session.hero["band_requests"].Cast<JsonData>().Any(request => (int)request["band"] == 3002)));
		}
		finally
		{
			restore();
		}

		// The leader of The Roadies sees the request waiting there and accepts it.
		SetBand(game, true);
		try
		{
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "manage");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_msg").Contains("Let me play bass.")));
			Assert.True(game.RunUntil(() => MailTests.W<ButtonWidget>(form, "button_leave").Text == "Disband"));
			int size = GameData.heroGroup.sz;
			// Melody's request (each band gets the kept ones) waits above Mick's, his below the requests' area: it is
			// declined first, its notice closed.
			JoinItemWidget melody = form.FindDescendant<JoinItemWidget>(item => MailTests.Texts(item, "label_msg").Contains("I sing."));
			if (melody != null)
			{
				game.Tap(melody.FindDescendantByName("button_cancel"));
				game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
				Assert.True(game.RunUntil(() => !MailTests.Texts(form, "label_msg").Contains("I sing.")));
				game.RunUntil(() => false, 1);
			}
			JoinItemWidget request = form.FindDescendant<JoinItemWidget>(item => MailTests.Texts(item, "label_msg").Contains("Let me play bass."));
			// The request's day, not the epoch's.
			Assert.Contains("11.2023", MailTests.Texts(request, "label_name").Single());
			game.Tap(request.FindDescendantByName("button_join"));
			// The stand-in's look of Mick is a low-level hero's: the leader confirms.
			MessageForm confirm = game.Open<MessageForm>(2);
			if (confirm != null)
				game.Tap(confirm.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.heroGroup.sz == size + 1));
			Assert.True(game.RunUntil(() => !MailTests.Texts(form, "label_msg").Contains("Let me play bass.")));

			// Mick is among the members when the band's page opens again.
			form = OpenBandScreen<GroupForm>();
			Tab(form, "members");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").Any(t => t.Contains("Mick"))));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	[Fact]
	public void MembersTabListsTheMembersAndSendsTheRankSet()
	{
		SetBand(game, true);
		try
		{
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "members");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").Any(t => t.Contains("Rocky"))));
			Assert.Contains(MailTests.Texts(form, "label_name"), t => t.Contains("Player"));
			// The list is drawn again as the members' statuses come in: the row is taken after.
			game.RunUntil(() => false, 1);
			Widget row = form.FindDescendant<MemberItemWidget>(r => r.Visible && MailTests.Texts(r, "label_name").Any(t => t.Contains("Rocky")));
			game.Tap(row.FindDescendantByName("touch_area"));
			Assert.True(game.RunUntil(() => row.FindDescendantByName("button_edit").Visible));
			game.Tap(row.FindDescendantByName("button_edit"));
			EditRankForm edit = game.Open<EditRankForm>();
			// Rocky's join day, not the epoch's.
			Assert.Contains("11.2023", MailTests.Texts(edit, "label_info").Single());
			// The band's ranks, and the client's own leader rank once (the band's hand-over).
			game.Tap(edit.FindDescendantByName("button_open"));
			Assert.Single(MailTests.Texts(edit, "text_slot"), t => t.Contains("Leader"));
			game.Tap(edit.FindDescendant<ComboBoxItemWidget>(i => i.worldVisible && MailTests.Texts(i, "text_slot").Any(t => t.Contains("Veteran"))));
			game.Tap(edit.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.heroGroup.members.First(m => m.id == 2).rid == 1));

			// The ranks the leader can delete have no leader among them.
			Tab(form, "manage");
			game.Tap(form.FindDescendantByName("combo_ranks").FindDescendantByName("button_open"));
			Assert.True(game.RunUntil(() => MailTests.Texts(form.FindDescendantByName("combo_ranks"), "text_slot").Contains("Veteran")));
			Assert.DoesNotContain(MailTests.Texts(form.FindDescendantByName("combo_ranks"), "text_slot"), t => t.Contains("Leader"));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	// A band joined by play (asked from level 4, its leader accepting) lists each member's status: the hero,
	// who has a session, online; Rocky, who has none, offline for a while.
	[Fact]
	public void MembersTabShowsWhoIsOnline()
	{
		BattleTests.ReachLevel(game, 4);
		SetBand(game, false);
		AskToJoin(game, "The Roadies");
		SetBand(game, true);
		try
		{
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "members");
			System.Func<string, string> status = name => form.SelectDescendantsByType<MemberItemWidget>().Where(row => row.Visible && MailTests.Texts(row, "label_name").Any(t => t.Contains(name))).Select(row => MailTests.Texts(row, "label_status").Single()).FirstOrDefault();
			Assert.True(game.RunUntil(() => status("Player") == "Online" && status("Rocky")?.EndsWith(" ago") == true));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	[Fact]
	public void LeaderAddsARankThatIsThereOnReopeningAndRemovesIt()
	{
		SetBand(game, true);
		try
		{
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "manage");
			game.Tap(form.FindDescendantByName("button_add_rank"));
			NewRankForm add = game.Open<NewRankForm>();
			game.Type(MailTests.W<EditBoxWidget>(add, "editbox_rank"), "Drummer");
			game.Tap(add.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.heroGroup.ranks.Any(r => r.name == "Drummer")));

			form = OpenBandScreen<GroupForm>();
			Tab(form, "manage");
			game.Tap(form.FindDescendantByName("combo_ranks").FindDescendantByName("button_open"));
			ComboBoxItemWidget drummer = null;
			Assert.True(game.RunUntil(() => (drummer = form.FindDescendant<ComboBoxItemWidget>(i => i.worldVisible && MailTests.Texts(i, "text_slot").Any(t => t.Contains("Drummer")))) != null));
			game.Tap(drummer);
			game.Tap(form.FindDescendantByName("button_delete_rank"));
			game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => !GameData.heroGroup.ranks.Any(r => r.name == "Drummer")));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	[Fact]
	public void AcceptedJoinRequestShowsTheBandWithItsBoard()
	{
		SetBand(game, true);
		try
		{
			GroupForm form = OpenBandScreen<GroupForm>();
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_group_name_caption").SequenceEqual(new[] { "The Roadies" })));
			Assert.Equal("We play every night.", MailTests.Texts(form, "label_description").Single());

			Tab(form, "messages");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "parent_msg").Contains("Rehearsal at eight.")));
			// The post's day, not the epoch's.
			Assert.Contains("11.2023", MailTests.Texts(form, "parent_name").Single());
			game.Tap(form.FindDescendantByName("button_create"));
			CreateMsgForm create = game.Open<CreateMsgForm>();
			game.Type(MailTests.W<EditBoxWidget>(create, "editbox_msg"), "See you there.");
			game.Tap(create.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "parent_msg").SequenceEqual(new[] { "See you there.", "Rehearsal at eight." })));
			game.Tap(form.FindDescendant<MessageItemWidget>(item => MailTests.Texts(item, "parent_msg").Contains("Rehearsal at eight.")).FindDescendantByName("button_reply"));
			ReplyMessageForm reply = game.Open<ReplyMessageForm>();
			game.Type(MailTests.W<EditBoxWidget>(reply, "editbox_msg"), "Count me in.");
			game.Tap(reply.FindDescendantByName("button_ok"));

			// The post and the answer are on the board when the band's page opens again.
			form = OpenBandScreen<GroupForm>();
			Tab(form, "messages");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "parent_msg").SequenceEqual(new[] { "See you there.", "Rehearsal at eight." })));
			game.Tap(form.FindDescendant<MessageItemWidget>(item => MailTests.Texts(item, "parent_msg").Contains("Rehearsal at eight.")).FindDescendantByName("area"));
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "child_msg").Contains("Count me in.")));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	[Fact]
	public void ThePagedListsOfTheNotepadRatingsBandTabsAndConcertsRunWithoutAnError()
	{
		SetBand(game, true);
		try
		{
			int logged = game.Logged.Count;
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
			Assert.NotNull(game.Open<NotepadForm>());
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_rating"));
			RatingForm rating = game.Open<RatingForm>();
			game.Tap(MailTests.W<ButtonGroupWidget>(rating, "rating_tabs_buttons").Buttons.First(b => b.Tag == "Group"));
			GroupForm form = OpenBandScreen<GroupForm>();
			foreach (string tab in new[] { "manage", "events", "messages" })
				Tab(form, tab);
			game.Home();
			game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("zeppelin").FindDescendantByName("zeppelinButton"));
			Assert.NotNull(game.Open<ConcertsForm>());
			game.Settle();
			Assert.Empty(game.Logged.Skip(logged).Where(line => line.StartsWith("Error") || line.StartsWith("Exception")));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	// A disbanded band's name is free again; a member who hands the band over and leaves is gone from its members.
	[Fact]
	public void DisbandedBandsNameIsFreeAgainAndAMemberWhoLeavesIsGone()
	{
		SetBand(game, false);
		Found(game, "The Crew");
		Disband(game);
		Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm && MailTests.Texts(f, "label_text").Contains("The band <b>The Crew</b> is disbanded.")) != null));
		int crew = Found(game, "The Crew");

		// Melody's request accepted, the band is handed over to her.
		GroupForm form = OpenBandScreen<GroupForm>();
		Tab(form, "manage");
		JoinItemWidget request = null;
		Assert.True(game.RunUntil(() => (request = form.FindDescendant<JoinItemWidget>(item => MailTests.Texts(item, "label_msg").Contains("I sing."))) != null));
		game.Tap(request.FindDescendantByName("button_join"));
		Assert.True(game.RunUntil(() => GameData.heroGroup.sz == 2));
		form = OpenBandScreen<GroupForm>();
		Tab(form, "members");
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").Any(t => t.Contains("Melody"))));
		game.RunUntil(() => false, 1);
		Widget row = form.FindDescendant<MemberItemWidget>(r => r.Visible && MailTests.Texts(r, "label_name").Any(t => t.Contains("Melody")));
		game.Tap(row.FindDescendantByName("touch_area"));
		game.Tap(row.FindDescendantByName("button_edit"));
		EditRankForm edit = game.Open<EditRankForm>();
		game.Tap(edit.FindDescendantByName("button_open"));
		game.Tap(edit.FindDescendant<ComboBoxItemWidget>(i => i.worldVisible && MailTests.Texts(i, "text_slot").Any(t => t.Contains("Leader"))));
		game.Tap(edit.FindDescendantByName("button_ok"));
		game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => GameData.heroGroup.ldrId == 8));

		// The hero leaves; Melody stays the band's only member.
		form = OpenBandScreen<GroupForm>();
		Tab(form, "manage");
		ButtonWidget leave = MailTests.W<ButtonWidget>(form, "button_leave");
		Assert.True(game.RunUntil(() => leave.Text == "Leave"));
		game.Tap(leave);
		game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => GameData.hero.grId == 0));
		game.Home();
		form = GroupForm.Spawn(crew);
		Tab(form, "members");
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").Any(t => t.Contains("Melody"))));
		Assert.DoesNotContain(MailTests.Texts(form, "label_name"), t => t.Contains("Player"));
		game.Home();
	}

	/// <summary>The join request with that message, waiting on the manage tab of the band the hero leads, accepted.</summary>
	private void Accept(string message)
	{
		GroupForm form = OpenBandScreen<GroupForm>();
		Tab(form, "manage");
		JoinItemWidget request = null;
		Assert.True(game.RunUntil(() => (request = form.FindDescendant<JoinItemWidget>(item => MailTests.Texts(item, "label_msg").Contains(message))) != null));
		int size = GameData.heroGroup.sz;
		game.Tap(request.FindDescendantByName("button_join"));
		// A low-level hero's acceptance is confirmed.
		MessageForm confirm = game.Open<MessageForm>(2);
		if (confirm != null && GameData.heroGroup.sz == size)
			game.Tap(confirm.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => GameData.heroGroup.sz == size + 1));
	}

	/// <summary>The rank form of the member of that name, from the members tab of the band's page.</summary>
	private EditRankForm EditMember(string name)
	{
		GroupForm form = OpenBandScreen<GroupForm>();
		Tab(form, "members");
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").Any(t => t.Contains(name))));
		// The list is drawn again as the members' statuses come in: the row is taken after.
		game.RunUntil(() => false, 1);
		Widget row = form.FindDescendant<MemberItemWidget>(r => r.Visible && MailTests.Texts(r, "label_name").Any(t => t.Contains(name)));
		game.Tap(row.FindDescendantByName("touch_area"));
		Assert.True(game.RunUntil(() => row.FindDescendantByName("button_edit").Visible));
		game.Tap(row.FindDescendantByName("button_edit"));
		return game.Open<EditRankForm>();
	}

	// After a new login the band the hero founded comes with the login: the rank form lists its rank and Leader
	// and sets the rank chosen, and the war tab names both sides of its war; a band disbanded before does not.
	[Fact]
	public void ANewLoginBringsTheFoundedBandWithItsRanksAndItsWar()
	{
		int band = Found(game, "The Loggers");
		try
		{
			Accept("I sing.");
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "manage");
			game.Tap(form.FindDescendantByName("button_add_rank"));
			NewRankForm add = game.Open<NewRankForm>();
			game.Type(MailTests.W<EditBoxWidget>(add, "editbox_rank"), "Drummer");
			game.Tap(add.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.heroGroup.ranks.Any(r => r.name == "Drummer")));
			DeclareWar(game);

			game.Restart();
			EditRankForm edit = EditMember("Melody");
			game.Tap(edit.FindDescendantByName("button_open"));
			Assert.Single(MailTests.Texts(edit, "text_slot"), t => t.Contains("Drummer"));
			Assert.Single(MailTests.Texts(edit, "text_slot"), t => t.Contains("Leader"));
			game.Tap(edit.FindDescendant<ComboBoxItemWidget>(i => i.worldVisible && MailTests.Texts(i, "text_slot").Any(t => t.Contains("Drummer"))));
			game.Tap(edit.FindDescendantByName("button_ok"));
			int drummer = GameData.heroGroup.ranks.First(r => r.name == "Drummer").id;
			Assert.True(game.RunUntil(() => GameData.heroGroup.members.First(m => m.n == "Melody").rid == drummer));
			form = OpenBandScreen<GroupForm>();
			Tab(form, "war");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "name").Any(t => t.Contains("The Loggers")) && MailTests.Texts(form, "name").Any(t => t.Contains("The Rivals"))), string.Join(", ", MailTests.Texts(form, "name")));

			Disband(game);
			game.Restart();
			Assert.NotNull(OpenBandScreen<GroupNewForm>());
			Assert.Equal(0, GameData.heroGroup.id);
		}
		finally
		{
			if (GameData.hero.grId == band)
				Disband(game);
		}
	}

	// The war a founded band declares has it as the attacker and the band asked as the defender, on both bands'
	// war tabs; the band asked offers no second attack.
	[Fact]
	public void AWarDeclaredByAFoundedBandNamesItAndTheBandAsked()
	{
		int band = Found(game, "The Attackers");
		try
		{
			GroupForm rivals = DeclareWar(game);
			Assert.Equal(band, GameData.heroGroup.warInfo.attackerInfo.id);
			Assert.Equal("The Rivals", GameData.heroGroup.warInfo.defenderInfo.name);
			Assert.True(game.RunUntil(() => !MailTests.W<ButtonWidget>(rivals, "button_join_war").Visible));
			Assert.True(game.RunUntil(() => MailTests.Texts(rivals, "name").Any(t => t.Contains("The Attackers")) && MailTests.Texts(rivals, "name").Any(t => t.Contains("The Rivals"))));

			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "war");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "name").Any(t => t.Contains("The Attackers")) && MailTests.Texts(form, "name").Any(t => t.Contains("The Rivals"))));
		}
		finally
		{
			if (GameData.hero.grId == band)
				Disband(game);
		}
	}

	/// <summary>The band's edit form from its page, a description typed and another colour of the emblem's front taken, sent; that colour.</summary>
	private int Modify(string description)
	{
		game.Tap(OpenBandScreen<GroupForm>().FindDescendantByName("button_join"));
		GroupCreationForm edit = game.Open<GroupCreationForm>();
		game.Tap(edit.FindDescendantByName("edit_group_description"));
		UnityEngine.Input.TypeKeys(description);
		int color = GameData.getEmblem(GameData.heroGroup.id).frc;
		EmblemItemWidget item = null;
		Assert.True(game.RunUntil(() => (item = edit.FindDescendantByName("downstack").SelectDescendantsByType<EmblemItemWidget>().FirstOrDefault(i => i.worldVisible && i.getData() is EmblemItemData data && data.index != color)) != null));
		game.Tap(item.FindDescendantByName("area"));
		game.Tap(edit.FindDescendantByName("button_action"));
		game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
		return ((EmblemItemData)item.getData()).index;
	}

	// The leader's new description and emblem are the band's after a new login; the emblem takes its 20 rubies
	// once (a star exchange after takes one more), and with too few rubies on the server it is refused.
	[Fact]
	public void AnEditedDescriptionAndEmblemAreKeptAndTheEmblemIsPaidOnce()
	{
		int band = Found(game, "The Painters");
		try
		{
			int reals = GameData.hero.reals;
			int color = Modify("We rock the town.");
			Assert.True(game.RunUntil(() => GameData.hero.reals == reals - 20));
			BankTests.StarsFor(game, GameData.hero.stars + 1);
			Assert.Equal(reals - 21, GameData.hero.reals);

			game.Restart();
			GroupForm form = OpenBandScreen<GroupForm>();
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_description").SequenceEqual(new[] { "We rock the town." })));
			Assert.Equal(color, GameData.getEmblem(band).frc);

			// The server's rubies fewer than the price: the new emblem is refused and nothing is taken.
			GameServer.Session session = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone);
			JsonData header = session.KeptHeader;
			int kept = (int)header["reals"];
			header["reals"] = 10;
			try
			{
				Modify("");
				Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm && MailTests.Texts(f, "label_text").Contains("Not enough rubies.")) != null));
				Assert.Equal(reals - 21, GameData.hero.reals);
				Assert.Equal(color, GameData.getEmblem(band).frc);
			}
			finally
			{
				header["reals"] = kept;
			}
		}
		finally
		{
			if (GameData.hero.grId == band)
				Disband(game);
		}
	}

	// The leader removes a member from the rank form: the member is gone when the band's page opens again. A hero
	// the server no longer has in the band (gone meanwhile) is refused.
	[Fact]
	public void ARemovedMemberIsGoneAndOneNotInTheBandIsRefused()
	{
		int band = Found(game, "The Movers");
		try
		{
			Accept("I sing.");
			Accept("Let me play bass.");
			EditRankForm edit = EditMember("Melody");
			game.Tap(edit.FindDescendantByName("button_name"));
			game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "members");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").Any(t => t.Contains("Mick"))));
			Assert.DoesNotContain(MailTests.Texts(form, "label_name"), t => t.Contains("Melody"));

			// Mick leaves the band on the server while his rank form is open: his removal is refused.
			edit = EditMember("Mick");
			GameServer.Session session = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone);
			JsonData members = session.hero["bands"][band.ToString()]["members"];
			((System.Collections.IList)members).Remove(members.Cast<JsonData>().First(m => (string)m["n"] == "Mick"));
			game.Tap(edit.FindDescendantByName("button_name"));
			game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm && MailTests.Texts(f, "label_text").Contains("There is no such member.")) != null));
		}
		finally
		{
			if (GameData.hero.grId == band)
				Disband(game);
		}
	}

	[Fact]
	public void OtherBandPageAsksForLevelFourToJoin()
	{
		SetBand(game, false);
		game.Home();
		// Below level 4 (other tests' fights may have raised the hero's).
		System.Action restore = Raise(3, GameData.hero.stars);
		try
		{
			GroupForm form = GroupForm.Spawn(3002);
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_group_name_caption").SequenceEqual(new[] { "The Rivals" })));
			game.Tap(form.FindDescendantByName("button_join"));
			Assert.Equal("You can join a band from level 4.", MailTests.Texts(game.Open<MessageForm>(), "label_text").Single());
		}
		finally
		{
			restore();
		}
	}

	// The clubs' prices and times are group_clubs.xml's: the garage's 200 war coins are more than the hero's,
	// the studio opens for 50 for a week, and its show takes 10; its reward screen shows the share's reward.
	[Fact]
	public void ClubsTakeTheirPricesForAnUnlockAndAShow()
	{
		// The share is offered from level 4; the day's first share (a post's link opened) took the day's best reward, as the next login learns.
		BattleTests.ReachLevel(game, 4);
		game.Home();
		Common.Platform.OnHandleOpenURL("http://share.invalid/?t=token", "fb");
		Common.Platform.SendWallPostURL(GameData.hero.id);
		SharingRewardForm shared = game.Open<SharingRewardForm>(5);
		Assert.True(game.RunUntil(() => !shared.FindDescendantByName("fail").Visible, 5));
		game.Restart();
		game.Home();
		GroupClubForm form = game.OpenFromCity<GroupClubForm>("btn_clubs");
		GroupClubSlotWidget garage = null, studio = null;
		Assert.True(game.RunUntil(() => (garage = form.FindDescendant<GroupClubSlotWidget>(s => s.clubId() == 1)) != null && (studio = form.FindDescendant<GroupClubSlotWidget>(s => s.clubId() == 3001)) != null));
		int coins = GameData.hero.wcoins;
		game.Tap(garage.FindDescendantByName("button_unlock1"));
		Assert.StartsWith("Not enough war coins.", MailTests.Texts(game.Open<MessageForm>(), "label_text").Single());
		game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));

		game.Tap(studio.FindDescendantByName("button_unlock1"));
		Assert.True(game.RunUntil(() => MailTests.Texts(studio, "normal_label_name").SequenceEqual(new[] { "Studio" }) && GameData.hero.wcoins == coins - 50));
		Assert.Equal("Open for 7 d", MailTests.Texts(studio, "normal_label_info").Single());

		// The show plays; once its session is over it gives its reward and closes, and its sharing (from level 4) finds the club's token.
		game.Tap(studio.FindDescendantByName("button_go"));
		Assert.True(game.RunUntil(() => GameData.hero.clubId == 3001 && GameData.hero.wcoins == coins - 60));
		ButtonWidget reward = MailTests.W<ButtonWidget>(studio, "button_reward");
		Assert.True(game.RunUntil(() => reward.Visible));
		int money = GameData.hero.money, logged = game.Logged.Count;
		game.Tap(reward);
		Assert.True(game.RunUntil(() => GameData.hero.clubId == 0 && GameData.hero.money == money + 50));
		PresentForm present = game.Open<PresentForm>();
		Assert.NotNull(Social.PublishUtil.GetToken("club"));
		// The share's reward (get.share_reward.json's 10 money and a star, the day's best being taken) is on the screen.
		Assert.True(game.RunUntil(() => MailTests.Texts(present, "label_reward_sharing").Any(t => t.StartsWith("10<"))));
		Assert.Empty(game.Logged.Skip(logged).Where(line => line.StartsWith("Error") || line.StartsWith("Exception")));

		// The club stays unlocked when the clubs open again.
		game.Home();
		form = game.OpenFromCity<GroupClubForm>("btn_clubs");
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "normal_label_name").Contains("Studio")));
	}

	/// <summary>
	/// The leader's war on The Rivals, declared from its band's war tab through the bands to attack and
	/// their page (on the server that long ago: its clock is moved back while it answers); the band's page
	/// after, on its war tab.
	/// </summary>
	internal static GroupForm DeclareWar(GameFixture game, long ago = 0)
	{
		game.Home();
		GroupForm form = game.OpenFromCity<GroupForm>("btn_group");
		// The band's immunity window lies ahead, and the war status lets it attack.
		Assert.True(game.RunUntil(() => !GameData.heroGroup.immunityActive));
		game.Tap(MailTests.W<ButtonGroupWidget>(form, "button_tabs").Buttons.First(b => b.Tag == "war"));
		ButtonWidget find = MailTests.W<ButtonWidget>(form, "button_join_war");
		Assert.True(game.RunUntil(() => find.Visible && find.Text == "Find a band to attack"));
		game.Tap(find);
		// The bands to attack are listed; the target's page has the attack on its war tab.
		RatingForm rating = game.Open<RatingForm>();
		Assert.True(RatingForm.isWarFind);
		Assert.True(game.RunUntil(() => rating.FindDescendant<RatingItemWidget>(r => r.worldVisible && MailTests.Texts(r, "label_group_groupname").Any(t => t.Contains("The Rivals"))) != null));
		// The band's page closes behind the list; the row is tapped once it is gone.
		Assert.True(game.RunUntil(() => Form.Query(f => f is GroupForm) == null));
		game.Tap(rating.FindDescendant<RatingItemWidget>(r => r.worldVisible && MailTests.Texts(r, "label_group_groupname").Any(t => t.Contains("The Rivals"))).FindDescendantByName("touch_area"));
		Assert.True(game.RunUntil(() => MailTests.Texts(rating, "label_groupname").Contains("The Rivals")));
		game.Tap(rating.FindDescendantByName("group_touch"));
		form = game.Open<GroupForm>();
		ButtonWidget attack = MailTests.W<ButtonWidget>(form, "button_join_war");
		Assert.True(game.RunUntil(() => attack.Visible && attack.Text == "Attack"));
		game.Tap(attack);
		WarDeclareForm declaration = game.Open<WarDeclareForm>();
		// The declaration names the hero's band and the band asked.
		Assert.True(game.RunUntil(() => MailTests.Texts(declaration, "name").Zip(new[] { GameData.heroGroup.name, "The Rivals" }, (text, band) => text.Contains(">" + band + "<")).Count(named => named) == 2), string.Join(", ", MailTests.Texts(declaration, "name")));
		ButtonWidget declare = MailTests.W<ButtonWidget>(declaration, "button_ok");
		try
		{
			GameServer.GameHandler.Moved = -ago;
			game.Tap(declare);
			Assert.True(game.RunUntil(() => GameData.heroGroup.wid == 3003 && GameData.heroGroup.warStatus == (int)WarStatus.Prepare));
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
		}
		return form;
	}

	[Fact]
	public void WarTabFindsATargetAndDeclaresWar()
	{
		SetBand(game, true);
		try
		{
			GroupForm form = DeclareWar(game);
			Assert.True(game.RunUntil(() => MailTests.W<SwitchWidget>(form, "switch_status").ActiveTag == "preparation"));
			// The war starts when the hour of preparation is over.
			Assert.True(game.RunUntil(() => MailTests.W<TextWidget>(form, "preparation_status_time").Text.Contains("59 min")), MailTests.W<TextWidget>(form, "preparation_status_time").Text);

			// The band keeps the war: its page opened again shows the preparation.
			form = OpenBandScreen<GroupForm>();
			Tab(form, "war");
			Assert.True(game.RunUntil(() => MailTests.W<SwitchWidget>(form, "switch_status").ActiveTag == "preparation" && MailTests.W<TextWidget>(form, "preparation_status_time").Text.Contains("59 min")));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	/// <summary>Region 2's info, from its fight button on the map.</summary>
	private RegionInfoForm OpenRegionTwo()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("fight_socket_2"));
		Gui.Map.FightButtonWidget button = null;
		Assert.True(game.RunUntil(() => (button = Gui.Map.FightButtonSocket.GetActiveFightButton()) != null && GameData.curFightRegion.RegionId == 2, 5));
		game.Tap(button.Fight);
		return game.Open<RegionInfoForm>(5);
	}

	/// <summary>Region 1 the current one again (the HUD's fights are there), as MapTests leaves it.</summary>
	private void BackToRegionOne()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("fight_socket_1"));
		Assert.True(game.RunUntil(() => GameData.curFightRegion.RegionId == 1, 5));
	}

	// A hero with no band has no flag to put on a region; the leader of a band founded puts it on region 2 from
	// its info ("Put the flag"): the map shows it there (not on region 1), and the info offers it no more.
	[Fact]
	public void ALeadersFlagPutOnRegionTwoShowsOnTheMap()
	{
		Assert.False(MailTests.W<ButtonWidget>(OpenRegionTwo(), "button_flag").worldVisible);
		BackToRegionOne();
		int founded = 0;
		try
		{
			founded = Found(game, "Flag-Bearers");
			RegionInfoForm info = OpenRegionTwo();
			ButtonWidget put = MailTests.W<ButtonWidget>(info, "button_flag");
			Assert.True(game.RunUntil(() => put.worldVisible, 5));
			game.Tap(put);
			MessageForm question = game.Open<MessageForm>(5);
			Assert.Equal("Put your band's flag on this region?", MailTests.Texts(question, "label_text").Single());
			game.Tap(question.FindDescendantByName("button_ok"));
			Widget map = Gui.Map.MapForm.Get();
			Assert.True(game.RunUntil(() => map.FindDescendantByName("flag_socket_2").ChildCount > 0, 5));
			Assert.Equal(0, map.FindDescendantByName("flag_socket_1").ChildCount);
			Assert.False(MailTests.W<ButtonWidget>(OpenRegionTwo(), "button_flag").worldVisible);
		}
		finally
		{
			BackToRegionOne();
			if (founded != 0 && GameData.hero.grId == founded)
				Disband(game);
		}
	}

	// The founded band's manage tab offers five places more for the band's price (group.create.json's 1000 stars):
	// with too few stars Extend is refused, with them it takes the price and the members tab counts five places more.
	[Fact]
	public void ExtendTakesTheBandsPriceForFivePlacesMore()
	{
		int founded = 0;
		try
		{
			founded = Found(game, "Roomies");
			GroupForm form = OpenBandScreen<GroupForm>();
			Tab(form, "manage");
			ButtonWidget extend = MailTests.W<ButtonWidget>(form, "button_extend");
			Assert.True(game.RunUntil(() => extend.GetState() == ButtonWidget.State.Normal && extend.Text.StartsWith("More places 1000"), 5));
			Assert.True(GameData.hero.stars < 1000);
			game.Tap(extend);
			Assert.Equal("Not enough stars for more places.", MailTests.Texts(game.Open<MessageForm>(5), "label_text").Single());

			BankTests.StarsFor(game, 1000);
			int stars = GameData.hero.stars;
			form = OpenBandScreen<GroupForm>();
			Tab(form, "manage");
			game.Tap(MailTests.W<ButtonWidget>(form, "button_extend"));
			MessageForm question = game.Open<MessageForm>(5);
			Assert.StartsWith("Make room for 25 members for 1000", MailTests.Texts(question, "label_text").Single());
			game.Tap(question.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.heroGroup.szm == 25 && GameData.hero.stars == stars - 1000, 5));
			Tab(form, "members");
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_members").Contains("Members: 1/25"), 5));
		}
		finally
		{
			if (founded != 0 && GameData.hero.grId == founded)
				Disband(game);
		}
	}
}
