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
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_city"));
		Gui.Map.CityButtonsForm city = game.Open<Gui.Map.CityButtonsForm>(5);
		Assert.NotNull(city);
		game.Tap(city.FindDescendantByName(button));
		T form = game.Open<T>(5);
		Assert.NotNull(form);
		return form;
	}

	[Fact]
	public void MastersShowTheHerosMasterTheServerNames()
	{
		Gui.TrainingForm form = OpenFromCity<Gui.TrainingForm>("btn_masters");
		var title = (Gui.TextWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("trainer1_on", "label_title", form.FindDescendantByName("switch_portraits"));
		Assert.True(game.RunUntil(() => title.Text.StartsWith("Master of rhythm") && title.Text.Contains("(your master)"), 5));
		game.Home();
	}

	// The map's battle quest opens with the server's quest; a bargain adds both lines and the server's anger.
	[Fact]
	public void BattleQuestOnTheMapBargainsAsTheServerSays()
	{
		game.Home();
		Gui.Map.QuestIconWidget icon = null;
		Assert.True(game.RunUntil(() => (icon = Gui.Map.MapForm.Get().FindDescendant<Gui.Map.BattleQuestWidget>(w => true)?.FindDescendant<Gui.Map.QuestIconWidget>(i => true)) != null, 5));
		game.Tap(icon);
		Gui.BattleQuestForm form = game.Open<Gui.BattleQuestForm>(5);
		Assert.NotNull(form);
		Assert.Equal("Rival in the park", ((Gui.TextWidget)form.FindDescendantByName("label_questname")).Text);
		var more = (Gui.ButtonWidget)Gui.TrainingForm.WidgetFindHelper.findTagNameChild("two", "button_more", form.FindDescendantByName("buttons_switch"));
		Assert.True(game.RunUntil(() => more.GetState() == Gui.ButtonWidget.State.Normal, 5));
		game.Tap(more);
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)form.FindDescendantByName("label_dialogue")).Text.EndsWith("Not for that little."), 5));
		Assert.Equal(60, ((Logic.BattleQuestData)form.getData()).anger);
		game.Home();
	}

	// An item of the hero put on the upgrade slot gets the server's upgrade price; the lab stays open.
	[Fact]
	public void LaboratoryShowsTheServersUpgradePrices()
	{
		Gui.LabForm lab = OpenFromCity<Gui.LabForm>("btn_laboratory");
		Gui.Widget upgrade = lab.FindDescendantByName("upgrade_slot");
		// Any item the hero holds (the shop's tests sell one and buy another).
		game.Tap(lab.FindDescendant<Gui.ItemSlotWidget>(s => s != upgrade && s.Item != null));
		game.Tap(upgrade);
		Assert.True(game.RunUntil(() => ((Gui.TextWidget)lab.FindDescendantByName("label_master1_price1")).Text.StartsWith("120 "), 5));
		Assert.Equal(Gui.Widget.Age.Constructed, lab.GetAge());
		game.Home();
	}
}
