using System.Linq;
using System.Text.RegularExpressions;
using Gui;
using Logic;
using Xunit;

// Band wars on the stand-in's clock (GameHandler.Moved; the client's stays): a war declared from the band's
// war tab prepares, goes on and ends with its result, its fights count, its boosts and supports are bought,
// the band's immunity hours are kept, and after a won war its rest is shortened, its coins bought and its
// share rewarded. The hero joins The Roadies, which it leads, as GroupTests joins.
[Collection("game")]
public class WarTests
{
	private const long MINUTE = 60 * 1000L, HOUR = 60 * MINUTE, DAY = 24 * HOUR;
	private readonly GameFixture game;

	public WarTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>
	/// The hero in The Roadies at peace: joined by play (asked from level 4, its leader accepting, as GroupTests
	/// joins); a war the band still keeps from before runs out (Peace).
	/// </summary>
	private void Join()
	{
		BattleTests.ReachLevel(game, 4);
		GroupTests.SetBand(game, false);
		GroupTests.AskToJoin(game, "The Roadies");
		GroupTests.SetBand(game, true);
		Peace();
	}

	/// <summary>
	/// The band's page opened with the stand-in's clock moved so far (then put back), on its war tab once it
	/// shows that war status.
	/// </summary>
	private GroupForm WarTab(string status, long moved = 0)
	{
		game.Home();
		try
		{
			GameServer.GameHandler.Moved = moved;
			GroupForm form = game.OpenFromCity<GroupForm>("btn_group");
			game.Tap(MailTests.W<ButtonGroupWidget>(form, "button_tabs").Buttons.First(b => b.Tag == "war"));
			SwitchWidget shown = MailTests.W<SwitchWidget>(form, "switch_status");
			Assert.True(game.RunUntil(() => shown.ActiveTag == status), shown.ActiveTag);
			return form;
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
		}
	}

	/// <summary>The band's war, if it keeps one, run to its end and the rest after it, days on on the stand-in's clock: the band is free for war.</summary>
	private void Peace()
	{
		WarTab("ready", 3 * DAY);
		game.Home();
	}

	/// <summary>The war screen from the HUD's war button, the war on.</summary>
	private WarForm War()
	{
		game.Home();
		Widget button = Gui.Hud.HudForm.Get().FindDescendantByName("war_button");
		Assert.True(game.RunUntil(() => button.Visible));
		game.Tap(button.FindDescendantByName("action_button"));
		return game.Open<WarForm>();
	}

	/// <summary>
	/// The finish of a war over since a minute, which the next read of the band finds: a refresh of the band's page
	/// the declaration opens, or the page opened again. It shows once the hero's data changes next.
	/// </summary>
	private WarFinishForm Finish()
	{
		GroupTests.DeclareWar(game, HOUR + DAY + MINUTE);
		if (!game.RunUntil(() => GameData.heroGroup.warStatus == (int)WarStatus.End, 5))
		{
			game.Home();
			game.OpenFromCity<GroupForm>("btn_group");
		}
		return game.Open<WarFinishForm>();
	}

	private void Leave()
	{
		Peace();
		GroupTests.SetBand(game, false);
	}

	// Declared (an hour less 5 s ago on the stand-in's clock), the war prepares for an hour; once its start passes the band's page
	// finds it on (gw_active), and the HUD's war button opens it: the hero's band's members against the band asked's,
	// the war's day ahead. Past its end (a day on on the stand-in's clock) it is over (gw_finish): The Roadies, 12 coins
	// to 7, win, and the hero, who took none, gets the war's bonus of 4 war coins.
	[Fact]
	public void ADeclaredWarGoesOnWhenItsPreparationIsOverAndEndsWithItsResultPaid()
	{
		Join();
		try
		{
			GroupForm form = GroupTests.DeclareWar(game, HOUR - 5000);
			Assert.True(game.RunUntil(() => MailTests.W<SwitchWidget>(form, "switch_status").ActiveTag == "preparation"));
			Assert.True(game.RunUntil(() => GameCore.LogicSession.serverTimeL > GameData.heroGroup.wtm * 1000L + 1000));
			WarTab("war");
			WarForm war = War();
			Assert.True(game.RunUntil(() => MailTests.Texts(war, "label_name").OrderBy(name => name).SequenceEqual(new[] { "Player", "Rocky", "Vera" })));
			Assert.True(game.RunUntil(() => Regex.IsMatch(MailTests.W<TextWidget>(war, "label_war_time").Text, "^The war ends in .*1 d")), MailTests.W<TextWidget>(war, "label_war_time").Text);

			int coins = GameData.hero.wcoins;
			WarTab("peace_my", DAY);
			WarFinishForm finish = game.Open<WarFinishForm>();
			Assert.True(MailTests.W<ImageWidget>(finish, "icon_result_win").Visible);
			Assert.StartsWith("<b>4<nbsp0><image=textures/common/icons/icon_warpoint", MailTests.Texts(finish, "label_reward").Single());
			Assert.True(game.RunUntil(() => GameData.hero.wcoins == coins + 4));
		}
		finally
		{
			Leave();
		}
	}

	// From the war screen the hero attacks Vera of The Rivals: the fight counts for the war. The stand-in's record of
	// a hero's fight is the hero's loss, so a coin of The Roadies' 12 goes to The Rivals' 7.
	[Fact]
	public void AWarFightAgainstTheOtherBandsMemberChangesBothSidesCoins()
	{
		Join();
		try
		{
			BankTests.BuyDrink(game);
			GroupTests.DeclareWar(game, HOUR + MINUTE);
			WarTab("war");
			WarForm war = War();
			WarInfoData info = GameData.heroGroup.warInfo;
			Assert.Equal((12, 7), (info.attackerInfo.coins, info.defenderInfo.coins));
			GroupWarMemberSlotWidget vera = null;
			Assert.True(game.RunUntil(() => (vera = war.FindDescendant<GroupWarMemberSlotWidget>(slot => slot.memberData?.name == "Vera")) != null));
			ButtonWidget fight = MailTests.W<ButtonWidget>(vera, "button_fight");
			Assert.True(game.RunUntil(() => fight.Visible && fight.GetState() == ButtonWidget.State.Normal));
			game.Tap(fight);
			Assert.True(game.RunUntil(() => (info.attackerInfo.coins, info.defenderInfo.coins) == (11, 8)));
			Assert.Equal(1, info.getMemeber(5).loot);
			BattleArenaForm arena = game.Open<BattleArenaForm>(10);
			if (game.RunUntil(() => Battle.BattleController.instance.IsInBattle(), 5))
				game.Tap(arena.FindDescendantByName("button_end"));
			game.Tap(game.Open<BattleFailInfoForm>(20).FindDescendantByName("button_ok"));
			game.Tap(arena.FindDescendantByName("button_exit"));
		}
		finally
		{
			Leave();
		}
	}

	// In the war the attack and defence boosts (war_attack, war_defend: 30 stars each) are bought from the war screen
	// and show their time; a member's support (war_defend for Rocky) is refused with the stars left, under 30, and
	// bought with 30 more.
	[Fact]
	public void BoostsAndAMembersSupportTakeTheirStarsAndShowRefusedWithTooFew()
	{
		Join();
		try
		{
			BankTests.StarsFor(game, 60);
			int stars = GameData.hero.stars;
			GroupTests.DeclareWar(game, HOUR + MINUTE);
			WarTab("war");
			WarForm war = War();
			game.Tap(war.FindDescendantByName("button_buy_attack"));
			Assert.True(game.RunUntil(() => GameData.hero.stars == stars - 30 && war.FindDescendantByName("attack_buff_info").Visible));
			game.Tap(war.FindDescendantByName("button_buy_defense"));
			Assert.True(game.RunUntil(() => GameData.hero.stars == stars - 60 && war.FindDescendantByName("defense_buff_info").Visible));

			game.Tap(war.FindDescendantByName("button_buy_support"));
			WarBuySupportForm support = game.Open<WarBuySupportForm>();
			WarMemberSupportSlotWidget rocky = support.FindDescendant<WarMemberSupportSlotWidget>(slot => slot.memberData.name == "Rocky");
			Assert.StartsWith("Defend for 30", MailTests.W<ButtonWidget>(rocky, "button_buy_defense").Text);
			game.Tap(rocky.FindDescendantByName("button_buy_defense"));
			Assert.StartsWith("Not enough stars", MailTests.Texts(game.Open<MessageForm>(), "label_text").Single());

			BankTests.StarsFor(game, 30);
			stars = GameData.hero.stars;
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("war_button").FindDescendantByName("action_button"));
			game.Tap(game.Open<WarForm>().FindDescendantByName("button_buy_support"));
			rocky = game.Open<WarBuySupportForm>().FindDescendant<WarMemberSupportSlotWidget>(slot => slot.memberData.name == "Rocky");
			game.Tap(rocky.FindDescendantByName("button_buy_defense"));
			Assert.True(game.RunUntil(() => GameData.hero.stars == stars - 30 && rocky.FindDescendantByName("defense_buff_info").Visible));
		}
		finally
		{
			Leave();
		}
	}

	// The leader sets the band's immunity hours on its war tab, the default hour twelve hours on and a row more of
	// duration: the first choice is free and kept (the band's page shows those hours again); the next is for 99
	// rubies, refused with fewer (the bank stays unpaid here).
	[Fact]
	public void TheBandsImmunityHoursAreKeptFreeOnceThenForRubies()
	{
		// Fewer than the 99 rubies on the server, which a new login brings; the kept rubies back after.
		LitJson.JsonData kept = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone).KeptHeader;
		int had = (int)kept["reals"];
		kept["reals"] = 98;
		game.Restart();
		Join();
		try
		{
			GroupForm form = WarTab("ready");
			game.Tap(form.FindDescendantByName("button_edit_permission"));
			WarImmunityForm immunity = game.Open<WarImmunityForm>();
			Assert.Equal("Set for free", MailTests.W<ButtonWidget>(immunity, "button_ok").Text);
			BankTests.Drag(game, immunity.FindDescendantByName("duration_select"), new Geom2d.Vector(0, -64));
			string[] hours = Hours(MailTests.W<TextWidget>(immunity, "label_time").Text);
			Assert.Equal(2, (System.DateTime.Parse(hours[1]) - System.DateTime.Parse(hours[0]) + System.TimeSpan.FromDays(1)).Hours);
			game.Tap(immunity.FindDescendantByName("button_ok"));

			form = WarTab("ready");
			TextWidget shown = MailTests.W<TextWidget>(form, "label_time_permission");
			Assert.True(game.RunUntil(() => Hours(shown.Text).SequenceEqual(hours)), shown.Text);
			game.Tap(form.FindDescendantByName("button_edit_permission"));
			immunity = game.Open<WarImmunityForm>();
			Assert.StartsWith("Set for 99", MailTests.W<ButtonWidget>(immunity, "button_ok").Text);
			BankTests.Drag(game, immunity.FindDescendantByName("duration_select"), new Geom2d.Vector(0, -64));
			int reals = GameData.hero.reals;
			game.Tap(immunity.FindDescendantByName("button_ok"));
			Assert.NotNull(game.Open<WarImmunityForm>(1));
			form = WarTab("ready");
			Assert.True(game.RunUntil(() => Hours(MailTests.W<TextWidget>(form, "label_time_permission").Text).SequenceEqual(hours)));
			Assert.Equal(reals, GameData.hero.reals);
		}
		finally
		{
			Leave();
			kept["reals"] = had;
			game.Restart();
		}
	}

	private static string[] Hours(string text)
	{
		return Regex.Matches(text, @"\d+:\d\d").Select(match => match.Value).ToArray();
	}

	// A won war's finish offers the 18 coins The Roadies did not win (30 less 12), a ruby a coin: two are bought. The band
	// then rests an hour after the war; 10 rubies into its balance (of 300) shorten the rest by that part of an hour.
	[Fact]
	public void AfterTheWarItsCoinsAreBoughtAndItsRestIsShortenedForRubies()
	{
		Join();
		try
		{
			WarFinishForm finish = Finish();
			int reals = GameData.hero.reals, coins = GameData.hero.wcoins;
			game.Tap(finish.FindDescendantByName("button_buy"));
			BuyWarPointsForm buy = game.Open<BuyWarPointsForm>();
			SliderWidget slider = MailTests.W<SliderWidget>(buy, "slider_num");
			Assert.Equal("18", MailTests.W<TextWidget>(buy, "label_slider_finish").Text);
			BankTests.Drag(game, slider.ThumbButton, new Geom2d.Vector((slider.Width - slider.ThumbButton.Width) * 2 / 18, 0));
			Assert.StartsWith("Buy for 2", MailTests.W<ButtonWidget>(buy, "button_ok").Text);
			game.Tap(buy.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.hero.reals == reals - 2 && GameData.hero.wcoins == coins + 2 && GameData.notificationData.warCoinsForSale == 16));

			GroupForm form = WarTab("peace_my");
			int rest = GameData.heroGroup.watm;
			ButtonWidget less = MailTests.W<ButtonWidget>(form, "button_rise_rage");
			Assert.Contains("Rest less for 10", less.Text);
			game.Tap(less);
			game.Tap(game.Open<MessageForm_CurrencyBalance>().FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => GameData.hero.reals == reals - 12 && MailTests.W<TextWidget>(form, "progress_rage_text").Text == "10/300"));
			Assert.Equal(rest - 3600 * 10 / 300, GameData.heroGroup.watm);
		}
		finally
		{
			Leave();
		}
	}

	// A won war's finish offers its share with the share's reward; sharing asks the stand-in for its token
	// (get.produce_token), whose reward (get.share_reward.json's) the screen shows.
	[Fact]
	public void TheWonWarsShareBringsItsReward()
	{
		Join();
		try
		{
			WarFinishForm finish = Finish();
			Assert.Equal("Share", MailTests.W<ButtonWidget>(finish, "button_ok").Text);
			Assert.Contains("icon_money", MailTests.W<TextWidget>(finish, "label_social_reward").Text);
			game.Tap(finish.FindDescendantByName("button_ok"));
			RewardEffectsForm effects = game.Open<RewardEffectsForm>(5);
			Assert.True(game.RunUntil(() => effects.FindDescendant<RewardEffectWidget>(effect => true) != null));
			// A guest is asked to sign in to a network before its share is posted (and paid, as get.share_reward pays it).
			Assert.NotNull(game.Open<MigrateDialogForm>(5));
		}
		finally
		{
			Leave();
		}
	}
}
