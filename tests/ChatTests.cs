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

	// A station's play button plays it (on the radio's silent output): the form unlocks, its loading
	// clock gone, and shows the station playing, the row's and the form's buttons offering stop; the
	// form's stop stops it. No error is logged.
	[Fact]
	public void RadioButtonOpensTheStationsOfThePlaylist()
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_radio"));
		Gui.RadioForm form = game.Open<Gui.RadioForm>(5);
		Assert.True(game.RunUntil(() => Shows<Gui.RadioItemWidget>(form, "Rock Radio"), 5));
		int before = game.Logged.Count;
		System.Func<Gui.PlayButton> row = () => (Gui.PlayButton)form.SelectDescendantsByType<Gui.RadioItemWidget>().First(r => MailTests.Texts(r, "label_title").Contains("Rock Radio")).FindDescendantByName("button_play");
		Gui.PlayButton play = MailTests.W<Gui.PlayButton>(form, "button_radio_play");
		game.Tap(row());
		Assert.True(game.RunUntil(() => !form.FindDescendantByName("clock_image").Visible && row().GetPlayState() == Gui.PlayButton.PlayState.Stop, 5));
		Assert.Equal(Gui.PlayButton.PlayState.Stop, play.GetPlayState());
		Assert.NotEqual(Gui.ButtonWidget.State.Disabled, play.GetState());
		game.Tap(play);
		Assert.True(game.RunUntil(() => play.GetPlayState() == Gui.PlayButton.PlayState.Play && row().GetPlayState() == Gui.PlayButton.PlayState.Play, 5));
		Assert.DoesNotContain(game.Logged.Skip(before), line => line.StartsWith("Error: "));
		game.Home();
	}
	// The chat form of the HUD's chat bar, with the hero's level set for the time of the test.
	private Gui.ChatForm OpenChat()
	{
		game.Home();
		Assert.True(game.RunUntil(() => GameCore.ChatClient.isRoomConnected(Chat.ChatClient.MAIN_ROOM)));
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_chat"));
		return game.Open<Gui.ChatForm>(5);
	}

	[Fact]
	public void PrivateMessageComesBackAsAPrivateLine()
	{
		Gui.ChatForm form = OpenChat();
		int level = Logic.GameData.hero.lvl;
		Logic.GameData.hero.lvl = Logic.HeroData.NOOB_LEVEL;
		try
		{
			((Gui.EditBoxWidget)form.FindDescendantByName("_editbox")).EditWidget.Text = "/p Rocky: hello rocky";
			game.Tap(form.FindDescendantByName("button_send"));
			Assert.True(game.RunUntil(() => Shows<Gui.ChatMessageWidget>(form, "> Rocky</b>: hello rocky"), 10));
			// The backslash form is private too, not a line to the whole room.
			game.Type((Gui.EditBoxWidget)form.FindDescendantByName("_editbox"), "\\p Rocky: hello again");
			game.Tap(form.FindDescendantByName("button_send"));
			Assert.True(game.RunUntil(() => Shows<Gui.ChatMessageWidget>(form, "> Rocky</b>: hello again"), 10));
			Assert.False(Shows<Gui.ChatMessageWidget>(form, "p Rocky: hello again"));
		}
		finally
		{
			Logic.GameData.hero.lvl = level;
		}
	}

	// A private message to a name no hero has is refused: the chat shows the client's line for it, not the message.
	[Fact]
	public void PrivateMessageToANameNoHeroHasIsRefused()
	{
		Gui.ChatForm form = OpenChat();
		game.Type((Gui.EditBoxWidget)form.FindDescendantByName("_editbox"), "/p Nobodyhere: hello");
		game.Tap(form.FindDescendantByName("button_send"));
		Assert.True(game.RunUntil(() => Shows<Gui.ChatMessageWidget>(form, "This player is offline."), 10));
		Assert.False(Shows<Gui.ChatMessageWidget>(form, "> Nobodyhere</b>"));
		game.Home();
	}

	[Fact]
	public void ALinesMenuPutsItsAuthorOnTheBlackListAndLeavesTheChatOpen()
	{
		Gui.ChatForm form = OpenChat();
		// Rocky writes in the room.
		SayInTheRoom("chat.pubMsg", "{\"x\": 9001, \"n\": \"Rocky\", \"m\": \"rock on\", \"i\": 2, \"p\": true, \"ur\": 1, \"room\": 1}");
		Gui.ChatMessageWidget line = null;
		Assert.True(game.RunUntil(() => (line = form.FindDescendant<Gui.ChatMessageWidget>(w => ((Gui.TextWidget)w.FindDescendantByName("label_text")).Text?.Contains("rock on") == true)) != null, 10));
		game.Tap(line.FindDescendantByName("touch_area"));
		Gui.ChatMessageContextMenu menu = game.Open<Gui.ChatMessageContextMenu>(5);
		game.Tap(menu.FindDescendantByName("button_blacklist"));
		try
		{
			Assert.True(game.RunUntil(() => GameCore.ChatClient.blackList.contains("Rocky"), 5));
			game.Settle();
			Assert.Equal(Gui.Widget.Age.Constructed, form.GetAge());
		}
		finally
		{
			GameCore.ChatClient.blackList.del("Rocky");
			GameCore.ChatClient.SendDelFromBlackList("Rocky");
		}
	}

	// A line whose first word only begins with the cheat word is a message to the room, not a cheat.
	[Fact]
	public void MessageBeginningWithTheCheatWordComesBackToTheRoom()
	{
		Gui.ChatForm form = OpenChat();
		game.Type((Gui.EditBoxWidget)form.FindDescendantByName("_editbox"), "cheaters never win");
		game.Tap(form.FindDescendantByName("button_send"));
		Assert.True(game.RunUntil(() => Shows<Gui.ChatMessageWidget>(form, "cheaters never win"), 10));
		game.Home();
	}

	// The war's note that someone bought a member support shows in the chat, though no members tab
	// has loaded the band's members since the login.
	[Fact]
	public void WarBuySupportNoteShowsBeforeTheMembersAreLoaded()
	{
		game.Restart();
		Gui.ChatForm form = OpenChat();
		SayInTheRoom("chat.warn", "{\"n\": \"War\", \"m\": \"{\\\"id\\\": 9001, \\\"n\\\": \\\"Rocky\\\", \\\"b\\\": \\\"Buyer\\\"}\", \"w\": true, \"c\": 301, \"ur\": 1, \"room\": 1}");
		Assert.True(game.RunUntil(() => Shows<Gui.ChatMessageWidget>(form, "bought war support for"), 10));
		game.Home();
	}

	// The chat server stand-in sends a message to the room.
	private void SayInTheRoom(string cmd, string json)
	{
		foreach (GameServer.Session session in game.Server.Sessions())
			if (session.zone == GameServer.Session.ChatZone)
				session.Reply(cmd, LitJson.JsonMapper.ToObject(json));
	}
}
