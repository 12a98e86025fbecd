using Xunit;

// A progress bar is fed counts (loading steps, training gains); the count is kept within 0..max
// before it becomes the fill, so an overshoot shows full and a negative count shows empty.
public class ProgressWidgetTests
{
	[Fact]
	public void CountsAreClampedToTheBarBeforeFilling()
	{
		var bar = new Gui.ProgressWidget();

		bar.setValues(3, 4);
		Assert.Equal(0.75f, bar.Value);
		bar.setValues(7, 4);
		Assert.Equal(1f, bar.Value);
		bar.setValues(-2, 4);
		Assert.Equal(0f, bar.Value);
	}
}

// What every screen rests on: the message forms of each option type and the touch areas that take
// a tap without closing their screen.
[Collection("game")]
public class GuiTests
{
	private readonly GameFixture game;

	public GuiTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void LevelCheckMessageOpensWithItsButtonsAndCloses()
	{
		game.Home();
		int level = Logic.GameData.hero.lvl;
		Logic.GameData.hero.lvl = Logic.Roulette.RouletteModel.MinHeroLevel - 1;
		try
		{
			Gui.MessageForm message = game.OpenFromCity<Gui.MessageForm>("btn_roulette");
			Assert.Equal("The roulette opens at level " + Logic.Roulette.RouletteModel.MinHeroLevel + ".", ((Gui.TextWidget)message.FindDescendantByName("label_text")).Text);
			Assert.NotNull(message.FindDescendantByName("button_close"));
			game.Tap(message.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Gui.Form.Query(form => form is Gui.MessageForm) == null, 5));
		}
		finally
		{
			Logic.GameData.hero.lvl = level;
		}
	}

	[Fact]
	public void TapOnATouchAreaLeavesItsScreenOpen()
	{
		Logic.Ability ability = new Logic.Ability { protoId = 5010, lvl = 1 };
		Logic.GameData.hero.abilities.Add(ability);
		try
		{
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_studio"));
			Gui.StudioForm studio = game.Open<Gui.StudioForm>(5);
			Gui.AbilitySlotWidget slot = null;
			Assert.True(game.RunUntil(() => (slot = studio.FindDescendant<Gui.AbilitySlotWidget>(a => a.getData() == ability)) != null, 10));
			game.Tap(slot);
			Assert.NotNull(game.Open<Gui.AbilityHintForm>(5));
			game.Settle();
			Assert.Equal(Gui.Widget.Age.Constructed, studio.GetAge());
		}
		finally
		{
			Logic.GameData.hero.abilities.Remove(ability);
			game.Home();
		}
	}
}
