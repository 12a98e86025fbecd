using System.Linq;
using Xunit;

// Text and task quests, ratings and achievements: each from its entry on the map screen, with the server's replies.
[Collection("game")]
public class QuestTests
{
	private readonly GameFixture game;

	public QuestTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void RatingButtonShowsTheServersList()
	{
		BattleTests.ReachLevel(game, Logic.GameData.hero.lvl + 1);
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_rating"));
		Gui.RatingForm form = game.Open<Gui.RatingForm>(5);
		Assert.True(game.RunUntil(() => form.FindDescendant<Gui.RatingItemWidget>(r => r.Visible && ((Gui.TextWidget)r.FindDescendantByName("label_username")).Text.Contains(">Rocker<")) != null, 5));
		// A name searched finds the rating's hero of that name.
		((Gui.EditBoxWidget)form.FindDescendantByName("editbox_send")).EditWidget.Text = "play";
		game.Tap(form.FindDescendantByName("button_search"));
		Assert.True(game.RunUntil(() => System.Array.Exists(MailTests.Texts(form, "label_username"), t => t.Contains(">Player<"))
			&& !System.Array.Exists(MailTests.Texts(form, "label_username"), t => t.Contains("Rocker")), 5));
		// The hero raised by fights is found at his own level and glory (no fight gives glory).
		Gui.RatingItemWidget player = form.FindDescendant<Gui.RatingItemWidget>(r => r.Visible && MailTests.Texts(r, "label_username").Any(t => t.Contains(">Player<")));
		Assert.Equal(new[] { Logic.GameData.hero.lvl.ToString(), "0" }, MailTests.Texts(player, "label_level").Concat(MailTests.Texts(player, "label_glory")));
		game.Home();
	}

	// The server opened the achievements to the hero (conversion achievements_open): their tutorial comes
	// the first time they open and ends with its conversion; a claim then takes the server's reward level
	// and adds its reward.
	[Fact]
	public void AchievementsTutorialEndsWithItsConversionAndAClaimPaysItsReward()
	{
		game.Home();
		Logic.Achievement achievement = Logic.GameData.achivements.Find(a => a.id == 1);
		achievement.rewardLevel = 0;
		int money = Logic.GameData.hero.money;
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_acievements"));
		Gui.AchievementsForm form = game.Open<Gui.AchievementsForm>(5);
		game.Tap(game.Open<Gui.TutorialForm>(5).FindDescendantByName("button_next"));
		Assert.True(game.RunUntil(() => Gui.Form.Query(f => f is Gui.TutorialForm) == null, 5));
		Assert.True(Logic.GameData.hero.checkConversionFlag(Logic.Tutorial.getConversionIdByName("achievements_tutor")));
		game.Tap(form.FindDescendantByName("button_get"));
		Assert.NotNull(game.Open<Gui.AchievementsShareDialog>(5));
		Assert.Equal(1, achievement.rewardLevel);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money + 10, 5));
		game.Home();
	}

	/// <summary>The server's list holds quest 1 with that status; a tap on its actor in the panel (shown once the main tutorial is over).</summary>
	private Logic.TaskQuestData TapTaskQuest(int status)
	{
		game.Home();
		Logic.GameData.removeTaskQuest(1);
		game.Server.Push("aquest.list", "{\"__schema\":0,\"list\":[{\"qid\":1,\"st\":" + status + ",\"max\":1,\"rwd\":{\"money\":20}}]}");
		Assert.True(game.RunUntil(() => Logic.GameData.getTaskQuest(1) != null, 5));
		TapPanelQuest();
		return Logic.GameData.getTaskQuest(1);
	}

	/// <summary>A tap on the quest's actor in the task quest panel, unfolded by its toggle first where a screen folded it.</summary>
	private void TapPanelQuest()
	{
		Gui.Widget panel = Gui.Form.Query(f => f is Gui.TaskQuests.TaskQuestPanel);
		if (!Gui.TaskQuests.TaskQuestPanel.IsExpanded)
			game.Tap(panel.FindDescendantByName("ToggleButton"));
		game.Tap(panel.FindDescendantByType<Gui.TaskQuests.TaskQuestPanelActor>());
	}

	// The hero that logs in (again, through the profile's log out) has the server's task quest in the panel,
	// shown once the main tutorial passed; past the forms the login opens, a tap on it opens the quest.
	[Fact]
	public void TaskQuestOfTheLoginStandsInThePanelAndOpens()
	{
		game.Home();
		Logic.GameData.removeTaskQuest(1);
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_settings"));
		game.Tap(game.Open<Gui.ProfileForm>(5).FindDescendantByName("LogOutButton"));
		game.Tap(game.Open<Gui.ConfirmDialogForm>(5).FindDescendantByName("button_ok"));
		game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Gui.Widget panel = null;
		Assert.True(game.RunUntil(() => (panel = Gui.Form.Query(f => f is Gui.TaskQuests.TaskQuestPanel)) != null && panel.Visible
			&& panel.FindDescendant<Gui.TaskQuests.TaskQuestPanelItem>(i => i.GetQuest() != null && i.GetQuest().qid == 1) != null, 30));
		game.Home();
		TapPanelQuest();
		Assert.NotNull(game.Open<Gui.TaskQuests.QuestDialogForm>(5));
		game.Home();
	}

	[Fact]
	public void AcceptedTaskQuestIsInProgress()
	{
		TapTaskQuest(0);
		Answer(game.Open<Gui.TaskQuests.QuestDialogForm>(5));
		Assert.True(game.RunUntil(() => Logic.GameData.getTaskQuest(1).status == Logic.TaskQuestData.Status.IN_PROGRESS, 5));
	}

	/// <summary>Goes through the quest dialog's phrases and takes its offer, which closes it.</summary>
	private void Answer(Gui.Widget dialog)
	{
		for (int i = 0; i < 5 && dialog.GetAge() == Gui.Widget.Age.Constructed; i++)
			game.Tap(dialog.FindDescendantByName(dialog.FindDescendantByName("button_accept").Visible ? "button_accept" : "button_next"));
	}

	[Fact]
	public void FinishedTaskQuestLeavesTheList()
	{
		TapTaskQuest(2);
		Answer(game.Open<Gui.TaskQuests.QuestDialogForm>(5));
		Assert.True(game.RunUntil(() => Logic.GameData.getTaskQuest(1) == null, 5));
	}

	[Fact]
	public void CancelledTaskQuestGoesAndTheListComesBack()
	{
		Logic.TaskQuestData quest = TapTaskQuest(1);
		int logged = game.Logged.Count;
		game.Tap(game.Open<Gui.TaskQuests.TaskQuestForm>(5).FindDescendantByName("button_cancel"));
		game.Tap(game.Open<Gui.ConfirmDialogForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.getTaskQuest(1) != quest && Logic.GameData.getTaskQuest(1) != null, 5));
		// The list's reply names its scheme (the base list's).
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("Scheme not found"));
	}

	private void TapTextQuest()
	{
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByType<Gui.Map.TextQuestWidget>().FindDescendantByType<Gui.Map.QuestIconWidget>());
	}

	private Logic.TextQuestData TextQuest()
	{
		return (Logic.TextQuestData)Logic.GameData.questList.value.Find(q => q is Logic.TextQuestData && q.qid == 1);
	}

	[Fact]
	public void StartedTextQuestRunsUntilCancelled()
	{
		MapTests.PinchOut(game);
		TapTextQuest();
		game.Tap(game.Open<Gui.TextQuestStartForm>(5).FindDescendantByName("button_start"));
		Assert.True(game.RunUntil(() => TextQuest() != null && TextQuest().isInProgress(), 5));
		game.Settle();
		TapTextQuest();
		game.Tap(game.Open<Gui.TextQuestProgressForm>(5).FindDescendantByName("button_cancel"));
		game.Tap(game.Open<Gui.ConfirmDialogForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => TextQuest() != null && TextQuest().isAvailable(), 5));
	}

	// The claimed quest's reward (the server's list's) reaches the hero.
	[Fact]
	public void FinishedTextQuestShowsItsResultAndIsClaimed()
	{
		game.Home();
		int exp = Logic.GameData.hero.exp;
		game.Server.Push("tquest.list", "{\"q\":[{\"qid\":1,\"rgn\":1,\"rwd\":{\"money\":50},\"st\":3,\"dr\":60}],\"qc\":1}");
		game.Tap(game.Open<Gui.TextQuestResultForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => TextQuest().isAvailable() && Logic.GameData.hero.exp == exp + 10, 5));
		game.Home();
	}

	[Fact]
	public void PresentTaskQuestIsFinishedAndItsRewardShown()
	{
		game.Home();
		game.Server.Push("aquest.list", "{\"__schema\":0,\"list\":[{\"qid\":5500,\"st\":2,\"max\":1}]}");
		Gui.TaskRewardForm form = game.Open<Gui.TaskRewardForm>(5);
		Assert.Contains("20", ((Gui.TextWidget)form.FindDescendantByName("reward_area")).Text);
		game.Tap(form.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => form.GetAge() != Gui.Widget.Age.Constructed && Logic.GameData.getTaskQuest(5500) == null, 5));
	}
}
