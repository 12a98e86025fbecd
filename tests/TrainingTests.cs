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

	// With a training point (given here, taken back after), the program of the hero's master
	// is applied: the result form shows the master and the masters' programs are cleared.
	[Fact]
	public void MastersTrainTheHeroWithTheProgramOfTheMasterTheServerNames()
	{
		int ups = Logic.GameData.hero.ups;
		Logic.GameData.hero.ups = 1;
		try
		{
			Gui.TrainingForm form = OpenFromCity<Gui.TrainingForm>("btn_masters");
			var title = (Gui.TextWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("trainer1_on", "label_title", form.FindDescendantByName("switch_portraits"));
			Assert.True(game.RunUntil(() => title.Text.StartsWith("Master of rhythm") && title.Text.Contains("(your master)"), 5));
			Assert.Equal("Two", ((Gui.SwitchWidget)form.FindDescendantByName("switch_buttons")).ActiveTag);
			game.Tap(form.FindDescendantByName("button_right"));
			Gui.TrainingResultForm result = game.Open<Gui.TrainingResultForm>(5);
			Assert.NotNull(result);
			Assert.StartsWith("Master of rhythm", ((Gui.TextWidget)result.FindDescendantByName("label_master")).Text);
			Assert.Null(Logic.GameData.getMaster(1).program);
			game.Tap(result.FindDescendantByName("button_ok"));
		}
		finally
		{
			Logic.GameData.hero.ups = ups;
			game.Home();
		}
	}

	private Gui.BattleQuestForm OpenBattleQuest()
	{
		game.Home();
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
	[Fact]
	public void BattleQuestOnTheMapBargainsAsTheServerSays()
	{
		Gui.BattleQuestForm form = OpenBattleQuest();
		game.Tap(QuestButton(form, "button_more"));
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)form.FindDescendantByName("label_dialogue")).Text.EndsWith("Not for that little."), 5));
		Assert.Equal(60, ((Logic.BattleQuestData)form.getData()).anger);
		game.Home();
	}

	// The fight the server starts for the quest (after two bargains, each angering the rival more)
	// is replayed and ends on the quest's result screen.
	[Fact]
	public void BattleQuestFightAfterTwoBargainsEndsOnTheQuestsResult()
	{
		Gui.BattleQuestForm form = OpenBattleQuest();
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
		game.Tap(result.FindDescendantByName("button_ok"));
		game.Tap(arena.FindDescendantByName("button_exit"));
		game.Home();
	}

	// An item of the hero put on the upgrade slot gets the server's upgrade price; the free master,
	// its chance agreed to, tries the upgrade and the server's failed try moves the item's progress.
	[Fact]
	public void LaboratoryUpgradesAnItemAtTheServersPrice()
	{
		Gui.LabForm lab = OpenFromCity<Gui.LabForm>("btn_laboratory");
		Gui.Widget upgrade = lab.FindDescendantByName("upgrade_slot");
		// Any item the hero holds (the shop's tests sell one and buy another).
		Gui.ItemSlotWidget slot = lab.FindDescendant<Gui.ItemSlotWidget>(s => s != upgrade && s.Item != null);
		Logic.Item item = slot.Item;
		int upr = item.upr;
		game.Tap(slot);
		game.Tap(upgrade);
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master1_price1")).Text.StartsWith("60 "), 5));
		game.Tap(lab.FindDescendantByName("button_master1"));
		Gui.MessageForm chance = game.Open<Gui.MessageForm>(5);
		Assert.Equal("Upgrade by chance", ((Gui.TextWidget)chance.FindDescendantByName("label_title")).Text);
		game.Tap(chance.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => item.upr == 30, 5));
		Assert.Equal(Gui.Widget.Age.Constructed, lab.GetAge());
		item.upr = upr;
		game.Home();
	}
}
