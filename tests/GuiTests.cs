using System.Linq;
using System.Text.RegularExpressions;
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

// What every screen rests on: the message forms of each option type, the touch areas that take
// a tap without closing their screen, and texts shown with no key in brackets or open placeholder.
[Collection("game")]
public class GuiTests
{
	private readonly GameFixture game;

	public GuiTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>The shown texts under the root with a key in brackets ("[KEY]", "[+]") or an open placeholder ("{name}").</summary>
	internal static string[] Unfilled(Gui.Widget root)
	{
		return MailTests.Texts(root, null).Where(text => Regex.IsMatch(text, @"\[([A-Z0-9_]+|\+)\]|\{\w+\}")).ToArray();
	}

	/// <summary>The form of that type once its shown texts include the text, with none unfilled.</summary>
	private void AssertFilled<T>(string text) where T : Gui.Form
	{
		T form = game.Open<T>(5);
		Assert.True(game.RunUntil(() => MailTests.Texts(form, null).Any(t => t.Contains(text)), 5));
		Assert.Empty(Unfilled(form));
	}

	[Fact]
	public void ScreensShowTheirTextsWithNoKeyInBracketsOrOpenPlaceholder()
	{
		game.Home();
		// The HUD's bars (their "+" buttons), a new letter (its close button).
		Assert.Empty(Unfilled(Gui.Hud.HudForm.Get()));
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
		// The notepad opens on the tab it was left at: the letters' tab holds the new letter's button.
		Gui.NotepadForm notepad = game.Open<Gui.NotepadForm>();
		game.Tap(MailTests.W<Gui.ButtonGroupWidget>(notepad, "button_tabs").Buttons.First(b => b.Tag == "all"));
		game.Tap(notepad.FindDescendantByName("button_mail_create"));
		AssertFilled<Gui.NewMailForm>("Send");
		// A master's ability: its hint's description.
		game.Home();
		Gui.TrainingForm masters = game.OpenFromCity<Gui.TrainingForm>("btn_masters");
		game.Tap(masters.FindDescendant<Gui.AbilitySlotWidget>(slot => slot.Visible && slot.getData() != null));
		AssertFilled<Gui.AbilityHintForm>("A strong kick");
		// The lab's upgrade of an item: its damage now and after.
		game.Home();
		Gui.LabForm lab = game.OpenFromCity<Gui.LabForm>("btn_laboratory");
		Gui.Widget upgrade = lab.FindDescendantByName("upgrade_slot");
		game.Tap(lab.FindDescendant<Gui.ItemSlotWidget>(slot => slot != upgrade && slot.Item is Logic.Weapon && !slot.Item.br));
		game.Tap(upgrade);
		AssertFilled<Gui.LabForm>("Damage");
		// The concerts (the band's one too) and a running event's form.
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("zeppelin").FindDescendantByName("zeppelinButton"));
		AssertFilled<Gui.ConcertsForm>("Band concert");
		game.Home();
		Gui.Widget winter = Gui.Hud.HudForm.Get().FindDescendantByName("promo_winter");
		Assert.True(game.RunUntil(() => winter.Visible, 5));
		game.Tap(winter);
		AssertFilled<Gui.Events.WinterEventForm>("Winter sale");
		game.Home();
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
			Gui.StudioForm studio = game.OpenStudio();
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

	// A short drag on a rival studio's attack slot, lifted before the long hold's time: its hint does not open after the release.
	[Fact]
	public void ADragLiftedBeforeTheLongHoldOpensNoHintAfterIt()
	{
		Gui.FindEnemyForm find = BattleTests.OpenEnemySearch(game);
		Gui.Widget name = null;
		Assert.True(game.RunUntil(() => (name = find.FindDescendant<Gui.FindEnemySlotWidget>(s => s.getData() is Logic.SearchHero)?.FindDescendantByName("username_btn")) != null && name.Visible && name.Parent.Visible, 10));
		game.Tap(name);
		Gui.StudioForm studio = game.Open<Gui.StudioForm>(10);
		Gui.Studio.ActionsPanel.AttackWidget attack = null;
		Assert.True(game.RunUntil(() => (attack = studio.FindDescendant<Gui.Studio.ActionsPanel.AttackWidget>(w => w.GetHeroData() != null)) != null, 10));
		game.Settle();
		Geom2d.Vector start = attack.ScreenRect.Center;
		foreach (float x in new[] { 0f, 10f, 20f, 20f })
			Mouse(start + new Geom2d.Vector(x, 0), true);
		Mouse(start + new Geom2d.Vector(20, 0), false);
		game.RunUntil(() => false, 1);
		Assert.Null(Gui.Form.Query(form => form is Gui.CommonHintForm));
		game.Home();
	}

	private static void Mouse(Geom2d.Vector point, bool down)
	{
		Geom2d.Vector at = (point * Gui.GuiSystem.Scale + Gui.GuiSystem.Translation) * GuiScreenInfo.AvRatio();
		UnityEngine.Input.mousePosition = new UnityEngine.Vector3(at.x, GuiScreenInfo.Height - at.y, 0);
		UnityEngine.Input.SetMouseButton(0, down);
		UnityEngine.PlayerLoop.RunFrame();
	}
}
