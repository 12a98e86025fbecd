using System.Linq;
using Xunit;

// The city's masters (training), battle quests and the laboratory.
[Collection("game")]
public class TrainingTests
{
	private readonly GameFixture game;

	public TrainingTests(GameFixture game)
	{
		this.game = game;
	}

	private T OpenFromCity<T>(string button) where T : Gui.Form
	{
		game.Home();
		T form = game.OpenFromCity<T>(button);
		Assert.NotNull(form);
		return form;
	}

	// With a training point (a level's, reached by play when none is left), the program of the hero's master
	// is applied: the result form shows the master and the program's ability (kick) a level up, the masters'
	// programs are cleared, the point is spent and the hero's stats rise by the program's; after a new login
	// the studio shows the ability at that level.
	[Fact]
	public void MastersTrainTheHeroWithTheProgramOfTheMasterTheServerNames()
	{
		if (Logic.GameData.hero.ups == 0)
			BattleTests.ReachLevel(game, Logic.GameData.hero.lvl + 1);
		int ups = Logic.GameData.hero.ups, kick = Logic.GameData.getAbilityLevel(1, -1);
		try
		{
			Gui.TrainingForm form = OpenFromCity<Gui.TrainingForm>("btn_masters");
			var title = (Gui.TextWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("trainer1_on", "label_title", form.FindDescendantByName("switch_portraits"));
			Assert.True(game.RunUntil(() => title.Text.StartsWith("Master of rhythm") && title.Text.Contains("(your master)"), 5));
			Assert.Equal("Two", ((Gui.SwitchWidget)form.FindDescendantByName("switch_buttons")).ActiveTag);
			Logic.HeroData hero = Logic.GameData.hero;
			Logic.TrainProgramData program = Logic.GameData.getMaster(1).program;
			int strength = hero.getStrength(), dexterity = hero.getDexterity(), vitality = hero.getVitality(), talent = hero.getTalent();
			game.Tap(form.FindDescendantByName("button_right"));
			Gui.TrainingResultForm result = game.Open<Gui.TrainingResultForm>(5);
			Assert.NotNull(result);
			Assert.StartsWith("Master of rhythm", ((Gui.TextWidget)result.FindDescendantByName("label_master")).Text);
			Assert.True(game.RunUntil(() => MailTests.Texts(result, "label_ability_level").SequenceEqual(new[] { "Level " + (kick + 1) }), 5));
			Assert.Null(Logic.GameData.getMaster(1).program);
			Assert.True(game.RunUntil(() => hero.ups == ups - 1 && hero.getStrength() == strength + program.getStrength() && hero.getDexterity() == dexterity + program.getDexterity()
				&& hero.getVitality() == vitality + program.getVitality() && hero.getTalent() == talent + program.getTalent(), 5));
			game.Tap(result.FindDescendantByName("button_ok"));
			game.Restart();
			StudioShowsKick(kick + 1);
		}
		finally
		{
			game.Home();
		}
	}

	// "New program" buys the master a new program; the training taken with it (its ability a level up) is rolled
	// back (offered from level 5, reached by won fights with a training point; the dialog names its ability) with its
	// ability's level.
	[Fact]
	public void NewProgramIsOfferedAndTheTrainingRolledBack()
	{
		Logic.HeroData hero = Logic.GameData.hero;
		BattleTests.ReachLevel(game, hero.ups == 0 ? System.Math.Max(5, hero.lvl + 1) : 5);
		int kick = Logic.GameData.getAbilityLevel(1, -1);
		try
		{
			Gui.TrainingForm form = game.OpenFromCity<Gui.TrainingForm>("btn_masters");
			Logic.MasterData master = Logic.GameData.getMaster(1);
			var buttons = (Gui.SwitchWidget)form.FindDescendantByName("switch_buttons");
			Assert.True(game.RunUntil(() => master.program != null && buttons.ActiveTag == "Two", 5));
			Logic.TrainProgramData offered = master.program;
			game.Tap(form.FindDescendantByName("button_left"));
			Assert.True(game.RunUntil(() => master.program != offered && master.program != null, 5));
			Assert.True(game.RunUntil(() => buttons.ActiveTag == "Two", 5));
			game.Tap(form.FindDescendantByName("button_right"));
			Gui.TrainingResultForm result = game.Open<Gui.TrainingResultForm>(5);
			Assert.True(game.RunUntil(() => MailTests.Texts(result, "label_ability_level").SequenceEqual(new[] { "Level " + (kick + 1) }), 5));
			game.Tap(result.FindDescendantByName("button_ok"));
			Gui.Widget retry = form.FindDescendantByName("retry_widget");
			Assert.True(game.RunUntil(() => retry.Visible, 5));
			game.Tap(form.FindDescendantByName("button_retry"));
			Gui.TrainingRollbackForm rollback = game.Open<Gui.TrainingRollbackForm>(5);
			Assert.True(game.RunUntil(() => MailTests.Texts(rollback, "label_ability_name").Contains("Kick"), 5));
			game.Tap(rollback.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => !retry.Visible, 5));
			StudioShowsKick(kick);
		}
		finally
		{
			game.Home();
		}
	}

	// Master 2 picked: its program seen, then the change paid for the rubies train.programs gives; the masters'
	// screen names it the hero's master when it opens again. Master 1 is taken back the same way.
	[Fact]
	public void AnotherMasterIsTakenForTheChangeCost()
	{
		if (Logic.GameData.hero.ups == 0)
			BattleTests.ReachLevel(game, Logic.GameData.hero.lvl + 1);
		BankTests.StarsFor(game, 5);
		try
		{
			TakeMaster(2);
			var title = (Gui.TextWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("trainer2_on", "label_title", OpenFromCity<Gui.TrainingForm>("btn_masters").FindDescendantByName("switch_portraits"));
			Assert.True(game.RunUntil(() => title.Text.StartsWith("Master of voice") && title.Text.Contains("(your master)"), 5));
		}
		finally
		{
			if (Logic.GameData.currentMasterID != 1)
				TakeMaster(1);
			game.Home();
		}
	}

	// Master 2's program is seen for train.programs' 5 stars (refused with 4, which a new login brings from the
	// server) and trains his ability, scream.
	[Fact]
	public void AnotherMastersProgramCostsItsStarsAndTrainsHisAbility()
	{
		if (Logic.GameData.hero.ups == 0)
			BattleTests.ReachLevel(game, Logic.GameData.hero.lvl + 1);
		LitJson.JsonData kept = game.Server.Sessions().First(s => s.zone != GameServer.Session.ChatZone).KeptHeader;
		int had = (int)kept["stars"];
		kept["stars"] = 4;
		try
		{
			game.Restart();
			LookAtMaster(2);
			Assert.Equal("Not enough stars.", MailTests.Texts(game.Open<Gui.MessageForm>(5), "label_text").Single());
		}
		finally
		{
			kept["stars"] = had;
			game.Restart();
		}
		BankTests.StarsFor(game, 5);
		int stars = Logic.GameData.hero.stars;
		Gui.TrainingForm form = LookAtMaster(2);
		Assert.True(game.RunUntil(() => Logic.GameData.getMaster(2).program != null && Logic.GameData.hero.stars == stars - 5, 5));
		Assert.True(game.RunUntil(() => MailTests.Texts(form, "label_ability_name").SequenceEqual(new[] { "Scream" }), 5));
		game.Home();
	}

	/// <summary>The studio opened from the map: its slot of the master's ability, kick, shows that level (none while unlearned).</summary>
	private void StudioShowsKick(int level)
	{
		Gui.StudioForm studio = game.OpenStudio();
		game.Settle();
		Assert.True(game.RunUntil(() =>
		{
			Gui.AbilitySlotWidget slot = studio.FindDescendant<Gui.AbilitySlotWidget>(s => s.getData() is Logic.Ability a && a.protoId == 1);
			return level == 0 ? slot == null : slot != null && MailTests.Texts(slot, "ability_lvl").SequenceEqual(new[] { level.ToString() });
		}, 10));
		game.Home();
	}

	/// <summary>The master of that id picked on the masters' screen and his program asked for.</summary>
	private Gui.TrainingForm LookAtMaster(int id)
	{
		Gui.TrainingForm form = OpenFromCity<Gui.TrainingForm>("btn_masters");
		game.Tap(form.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "Master" + id));
		game.Tap(form.FindDescendantByName("button_center"));
		return form;
	}

	/// <summary>The master of that id picked on the masters' screen, its program seen if none is, and the change paid.</summary>
	private void TakeMaster(int id)
	{
		Gui.TrainingForm form = OpenFromCity<Gui.TrainingForm>("btn_masters");
		game.Tap(form.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "Master" + id));
		var button = (Gui.ButtonWidget)form.FindDescendantByName("button_center");
		if (Logic.GameData.getMaster(id).program == null)
			game.Tap(button);
		Assert.True(game.RunUntil(() => button.Text.StartsWith("Change master for <font=tahoma_bold_14_border_smooth>10<"), 5));
		int reals = Logic.GameData.hero.reals;
		game.Tap(button);
		Assert.True(game.RunUntil(() => Logic.GameData.currentMasterID == id && Logic.GameData.hero.reals == reals - 10, 5));
	}

	// The style is changed from the masters' screen: the offer, the style screen, the server's
	// price agreed to; the hero the server sends again has the new style. The style is changed
	// back the same way.
	[Fact]
	public void StyleIsChangedThroughTheOffer()
	{
		game.Home();
		int style = Logic.GameData.hero.classID;
		try
		{
			ChangeStyle(style % 4 + 1);
		}
		finally
		{
			// A style screen left open (its change not done) is closed as a person would, which shows the map again.
			var select = (Gui.SelectStyleForm)Gui.Form.Query(f => f is Gui.SelectStyleForm);
			if (select != null)
			{
				Gui.Form.Query(f => f is Gui.MessageForm)?.Destroy();
				game.Tap(select.FindDescendantByName("button_close"));
			}
			if (Logic.GameData.hero.classID != style)
				ChangeStyle(style);
			game.Home();
		}
	}

	private void ChangeStyle(int style)
	{
		// One price, the config's, offered and taken.
		int reals = Logic.GameData.hero.reals, price = Config.GetValue(ConfigParam.CHANGE_STYLE_COST, 100);
		Gui.TrainingForm form = OpenFromCity<Gui.TrainingForm>("btn_masters");
		game.Tap(form.FindDescendantByName("button_reset_style"));
		game.Tap(game.Open<Gui.ChangeStyleForm>(5).FindDescendantByName("button_ok"));
		Gui.SelectStyleForm select = game.Open<Gui.SelectStyleForm>(5);
		Assert.NotNull(select);
		string[] areas = { "rock_area", "karaoke_area", "urban_area", "club_area" };
		game.Tap(select.FindDescendantByName(areas[style - 1]));
		game.Tap(select.FindDescendantByName("button_start"));
		game.Tap(game.Open<Gui.MessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.classID == style && Logic.GameData.hero.reals == reals - price, 5));
	}

	private Gui.BattleQuestForm OpenBattleQuest()
	{
		MapTests.PinchOut(game);
		Gui.Map.QuestIconWidget icon = null;
		Assert.True(game.RunUntil(() => (icon = Gui.Map.MapForm.Get().FindDescendant<Gui.Map.BattleQuestWidget>(w => true)?.FindDescendant<Gui.Map.QuestIconWidget>(i => true)) != null, 5));
		game.Tap(icon);
		Gui.BattleQuestForm form = game.Open<Gui.BattleQuestForm>(5);
		Assert.NotNull(form);
		Assert.Equal("Rival in the park", ((Gui.TextWidget)form.FindDescendantByName("label_questname")).Text);
		return form;
	}

	private Gui.ButtonWidget QuestButton(Gui.BattleQuestForm form, string name)
	{
		var button = (Gui.ButtonWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("two", name, form.FindDescendantByName("buttons_switch"));
		Assert.True(game.RunUntil(() => button.GetState() == Gui.ButtonWidget.State.Normal, 5));
		return button;
	}

	// The map's battle quest opens with the server's quest; a bargain adds both lines and the server's anger.
	// The third angers the rival to the full: his refusal is played to its end, then the form shows the
	// full gauge and takes no more bargain or fight.
	[Fact]
	public void BattleQuestOnTheMapBargainsAsTheServerSaysUntilTheRivalRefuses()
	{
		Gui.BattleQuestForm form = OpenBattleQuest();
		var data = (Logic.BattleQuestData)form.getData();
		game.Tap(QuestButton(form, "button_more"));
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)form.FindDescendantByName("label_dialogue")).Text.EndsWith("Not for that little."), 5));
		Assert.Equal(60, data.anger);
		int logged = game.Logged.Count;
		game.Tap(QuestButton(form, "button_more"));
		game.Tap(QuestButton(form, "button_more"));
		Assert.True(game.RunUntil(() => data.declined && ((Gui.ProgressWidget)form.FindDescendantByName("progress_rage")).Value == 1, 5));
		foreach (string name in new[] { "button_more", "button_fight" })
			Assert.Equal(Gui.ButtonWidget.State.Disabled, ((Gui.ButtonWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("two", name, form.FindDescendantByName("buttons_switch"))).GetState());
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("Impossible!!"));
		game.Home();
	}

	// The fight the server starts for the quest (after two bargains, each angering the rival more)
	// is replayed and ends on the quest's result screen, whose reward the hero has (the conversion
	// that the fight's start sends keeps the experience).
	[Fact]
	public void BattleQuestFightAfterTwoBargainsEndsOnTheQuestsResult()
	{
		Gui.BattleQuestForm form = OpenBattleQuest();
		Logic.HeroData hero = Logic.GameData.hero;
		int money = hero.money, exp = hero.exp;
		game.Tap(QuestButton(form, "button_more"));
		Assert.True(game.RunUntil(() => ((Logic.BattleQuestData)form.getData()).anger == 60, 5));
		game.Tap(QuestButton(form, "button_more"));
		Assert.True(game.RunUntil(() => ((Logic.BattleQuestData)form.getData()).anger == 90, 5));
		game.Tap(QuestButton(form, "button_fight"));
		Gui.BattleArenaForm arena = game.Open<Gui.BattleArenaForm>(10);
		Assert.NotNull(arena);
		Assert.True(game.RunUntil(() => Battle.BattleController.instance.IsInBattle(), 5));
		game.Tap(arena.FindDescendantByName("button_end"));
		Gui.QuestResultScreen result = game.Open<Gui.QuestResultScreen>(20);
		Assert.NotNull(result);
		game.Settle();
		Assert.StartsWith("<b>" + (hero.money - money) + "<nbsp0><image=textures/common/icons/icon_money", ((Gui.TextWidget)result.FindDescendantByName("label_reward")).Text);
		Assert.StartsWith(hero.exp - exp + " ", ((Gui.TextWidget)result.FindDescendantByName("label_xp")).Text);
		game.Tap(result.FindDescendantByName("button_ok"));
		game.Tap(arena.FindDescendantByName("button_exit"));
		game.Home();
	}

	// The hero's broken item put on the upgrade slot gets the server's repair price; the free
	// master repairs it for money. The sure master's upgrade then sends it back whole.
	[Fact]
	public void LaboratoryRepairsABrokenItemWhichStaysRepairedAfterTheSureUpgrade()
	{
		BankTests.StarsFor(game, 4);
		Gui.LabForm lab = OpenFromCity<Gui.LabForm>("btn_laboratory");
		Gui.Widget upgrade = lab.FindDescendantByName("upgrade_slot");
		Logic.Item item = Logic.GameData.hero.findItem(2003);
		Assert.True(item.br);
		game.Tap(lab.FindDescendant<Gui.ItemSlotWidget>(s => s != upgrade && s.Item == item));
		game.Tap(upgrade);
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master1_price1")).Text.StartsWith("30 "), 5));
		game.Tap(lab.FindDescendantByName("button_master1"));
		Assert.True(game.RunUntil(() => !item.br, 10));
		int level = item.lvl;
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master2_price4")).Text.StartsWith("60 "), 5));
		game.Tap(lab.FindDescendantByName("button_master2"));
		Assert.True(game.RunUntil(() => item.lvl == level + 1, 10));
		Assert.False(item.br);
		game.Home();
	}

	// A guitar bought and put on the upgrade slot gets the server's upgrade price and previews of
	// itself; the free master, its chance agreed to, tries the upgrade for that money, and each
	// failed try adds its progress to the guitar's (30 of the next level's 1000, then 60); the sure
	// master, for money and stars, raises the guitar's level.
	[Fact]
	public void LaboratoryUpgradesAnItemAtTheServersPrice()
	{
		BankTests.StarsFor(game, 4);
		Logic.Item item = ShopTests.Buy(game, game.OpenFromCity<Gui.CityShopForm>("btn_shop"), 1, 100);
		Gui.LabForm lab = OpenFromCity<Gui.LabForm>("btn_laboratory");
		Gui.Widget upgrade = lab.FindDescendantByName("upgrade_slot");
		game.Tap(lab.FindDescendant<Gui.ItemSlotWidget>(s => s != upgrade && s.Item == item));
		game.Tap(upgrade);
		for (int upr = 30; upr <= 60; upr += 30)
		{
			int money = Logic.GameData.hero.money;
			Assert.True(game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master1_price1")).Text.StartsWith("60 "), 5));
			Assert.Equal(Common.TextManager.Singleton.GetText(item.proto.name), ((Gui.TextWidget)lab.FindDescendantByName("label_upgrade")).Text.Split(" +")[0]);
			game.Tap(lab.FindDescendantByName("button_master1"));
			Gui.MessageForm chance = game.Open<Gui.MessageForm>(5);
			Assert.Equal("Upgrade by chance", ((Gui.TextWidget)chance.FindDescendantByName("label_title")).Text);
			game.Tap(chance.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => item.upr == upr && Logic.GameData.hero.money == money - 60, 5));
		}
		int level = item.lvl, stars = Logic.GameData.hero.stars;
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master2_price4")).Text.StartsWith("60 "), 5));
		// The upgraded guitar takes the server's item and hints with no exception.
		Assert.Null(game.ExceptionLogged(() =>
		{
			game.Tap(lab.FindDescendantByName("button_master2"));
			Assert.True(game.RunUntil(() => item.lvl == level + 1 && item.upr == 0 && Logic.GameData.hero.stars == stars - 4, 10));
			game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master2_price4")).Text != "", 5);
		}));
		Assert.Equal(Gui.Widget.Age.Constructed, lab.GetAge());
		game.Home();
	}
}
