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

	/// <summary>The server accepts the hero's join request (or removes the hero): the group change push.</summary>
	internal static void SetBand(GameFixture game, bool member)
	{
		game.Home();
		if ((GameData.hero.grId == 3001) == member)
			return;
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

	[Fact]
	public void BandButtonWithoutBandOffersToFoundOneFromLevelSeven()
	{
		SetBand(game, false);
		GroupNewForm form = OpenBandScreen<GroupNewForm>();
		game.Tap(form.FindDescendantByName("button_create"));
		Assert.Equal("A band can be founded from level 7.", MailTests.Texts(game.Open<MessageForm>(), "label_text").Single());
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
			game.Tap(form.FindDescendantByName("button_create"));
			CreateMsgForm create = game.Open<CreateMsgForm>();
			MailTests.W<EditBoxWidget>(create, "editbox_msg").EditWidget.Text = "See you there.";
			game.Tap(create.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Form.Query(f => f is CreateMsgForm) == null));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	[Fact]
	public void LeaderDisbandsTheBandAfterTwoConfirmations()
	{
		SetBand(game, true);
		GroupForm form = OpenBandScreen<GroupForm>();
		Tab(form, "manage");
		game.Tap(form.FindDescendantByName("button_leave"));
		game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
		game.Settle();
		game.Tap(game.Open<MessageForm>().FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => GameData.hero.grId == 0));
		Assert.True(game.RunUntil(() => Form.Query(f => f is MessageForm && MailTests.Texts(f, "label_text").Contains("The band <b>The Roadies</b> is disbanded.")) != null));
		game.Home();
	}

	[Fact]
	public void OtherBandPageAsksForLevelFourToJoin()
	{
		SetBand(game, false);
		game.Home();
		GroupForm form = GroupForm.Spawn(3002);
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_group_name_caption").SequenceEqual(new[] { "The Rivals" })));
		game.Tap(form.FindDescendantByName("button_join"));
		Assert.Equal("You can join a band from level 4.", MailTests.Texts(game.Open<MessageForm>(), "label_text").Single());
	}

	[Fact]
	public void ClubsButtonListsTheClubsAndUnlocksOne()
	{
		game.Home();
		GroupClubForm form = game.OpenFromCity<GroupClubForm>("btn_clubs");
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "disabled_label_name").Contains("Studio")));
		Widget slot = form.FindDescendantByName("scroll_list").ChildList[0].ChildList[0].ChildList.Last();
		game.Tap(slot.FindDescendantByName("button_unlock1"));
		Assert.True(game.RunUntil(() => MailTests.Texts(slot, "normal_label_name").SequenceEqual(new[] { "Studio" })));
	}

	[Fact]
	public void WarButtonOpensTheBandsWar()
	{
		SetBand(game, true);
		try
		{
			MailTests.Push(game, "change.hero", "{\"_t\":18,\"type\":\"gw_start\",\"war\":" + game.Server.ReplyData("war.info").ToJson() + "}");
			Widget button = Gui.Hud.HudForm.Get().FindDescendantByName("war_button");
			Assert.True(game.RunUntil(() => button.Visible));
			game.Tap(button.FindDescendantByName("action_button"));
			WarForm form = game.Open<WarForm>();
			Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_name").SequenceEqual(new[] { "Player", "Vera" })));
		}
		finally
		{
			SetBand(game, false);
		}
	}

	[Fact]
	public void HeldBandsWarTabDeclaresWar()
	{
		SetBand(game, true);
		try
		{
			// The own band screen re-asks the band: its immunity window lies ahead.
			OpenBandScreen<GroupForm>();
			Assert.True(game.RunUntil(() => !GameData.heroGroup.immunityActive));
			GroupForm form = GroupForm.Spawn(3002, GroupForm.TAB_WAR);
			ButtonWidget attack = MailTests.W<ButtonWidget>(form, "button_join_war");
			Assert.True(game.RunUntil(() => attack.Visible && attack.Text == "Attack"));
			game.Tap(attack);
			game.Tap(game.Open<WarDeclareForm>().FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.heroGroup.wid == 3003 && GameData.heroGroup.warStatus == (int)WarStatus.Prepare));
			Assert.True(game.RunUntil(() => MailTests.W<SwitchWidget>(form, "switch_status").ActiveTag == "preparation"));
		}
		finally
		{
			SetBand(game, false);
		}
	}
}
