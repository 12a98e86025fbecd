using System.Linq;
using Xunit;

// The HUD's chat bar and radio button: the chat's own connection to the server stand-in's chat
// zone, and the radio's playlist from the external resources.
[Collection("game")]
public class ChatTests
{
	private readonly GameFixture game;

	public ChatTests(GameFixture game)
	{
		this.game = game;
	}

	private static bool Shows<T>(Gui.Widget form, string text) where T : Gui.Widget
	{
		return form.SelectDescendantsByType<T>().Any(row => row.SelectDescendantsByType<Gui.TextWidget>().Any(label => label.Text != null && label.Text.Contains(text)));
	}

	[Fact]
	public void MessageSentInChatFormComesBackToTheRoom()
	{
		game.Home();
		Assert.True(game.RunUntil(() => GameCore.ChatClient.isRoomConnected(Chat.ChatClient.MAIN_ROOM)));
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_chat"));
		Gui.ChatForm form = game.Open<Gui.ChatForm>(5);
		int level = Logic.GameData.hero.lvl;
		Logic.GameData.hero.lvl = Logic.HeroData.NOOB_LEVEL;
		try
		{
			((Gui.EditBoxWidget)form.FindDescendantByName("_editbox")).EditWidget.Text = "hello  room";
			game.Tap(form.FindDescendantByName("button_send"));
			Assert.True(game.RunUntil(() => Shows<Gui.ChatMessageWidget>(form, "hello room"), 10));
		}
		finally
		{
			Logic.GameData.hero.lvl = level;
		}
	}

	[Fact]
	public void RadioButtonOpensTheStationsOfThePlaylist()
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_radio"));
		Gui.RadioForm form = game.Open<Gui.RadioForm>(5);
		Assert.True(game.RunUntil(() => Shows<Gui.RadioItemWidget>(form, "Rock Radio"), 5));
		Assert.False(Radio.Manager.IsInit());
	}
}
