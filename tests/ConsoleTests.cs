/*
 * Drives the game's developer console through the shared fixture. Each test types a command line
 * with game.Command, then checks the printed reply or the state that command changed. Where a
 * command reconnects, the test waits with game.Open or game.RunUntil until the login form or a
 * later screen appears. All tests share one running game in the "game" collection, so each
 * restores what it changed before the next runs: the pref is removed, the property is set back to
 * 0, the tutorial list is refilled and the name is cleared.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The console commands, as lines typed on the host's input.
[Collection("game")]
public class ConsoleTests
{
	/// <summary>
	/// The single running game shared by every test in the collection; state left here is seen by
	/// the next test.
	/// </summary>
	private readonly GameFixture game;

	public ConsoleTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>The command reconnects; PLAY on the login form it leaves logs in again.</summary>
	private void ReconnectAndPlay(string line)
	{
		game.Command(line);
		// The reconnect ends on the login form, so the tap on button_login is what logs back in.
		Gui.LoginForm login = game.Open<Gui.LoginForm>(30);
		Assert.NotNull(login);
		game.Tap(login.FindDescendantByName("button_login"));
	}

	[Fact]
	public void HelpInfoAndPushPrintTheirOutput()
	{
		Assert.Contains("tutor", game.Command("?"));
		Assert.Contains("Server version: v1.9.15", game.Command("info"));
		Assert.Contains("Push scheduled in 10 seconds", game.Command("push"));
	}

	[Fact]
	public void PlayerPrefsCommandsSetReadAndRemove()
	{
		game.Command("pp seti console_test 5");
		Assert.EndsWith("5", game.Command("pp geti console_test").Trim());
		game.Command("pp remove console_test");
		Assert.EndsWith("False", game.Command("pp has console_test").Trim());
	}

	[Fact]
	public void CheatSendsTheTextToTheServer()
	{
		bool answered = false;
		// Each log line is ORed into answered, so one matching line keeps it true even if later
		// lines differ.
		Application.LogCallback seen = (text, stack, type) => answered |= text == "[INCOMING event]: cheat.eval";
		Application.logMessageReceived += seen;
		game.Command("cheat money 100");
		// Cheat is only sent here, and the reply comes back as a logged incoming event, so the
		// test waits for that line instead of reading the command's output.
		Assert.True(game.RunUntil(() => answered, 10));
		Application.logMessageReceived -= seen;
	}

	[Fact]
	public void SetpropSetsAPropertyAndQueryListsThem()
	{
		game.Command("setprop gbounds 1");
		Assert.Equal("1", DevStateManager.Instance.GetProp("gbounds"));
		// Set back to 0 so the shared game does not keep the property on for later tests.
		game.Command("setprop gbounds 0");
		Assert.Contains("gbounds", game.Command("query proplist"));
		// With the value left out, setprop answers with an "Invalid arguments" reply.
		Assert.Contains("Invalid arguments", game.Command("setprop gbounds"));
	}

	[Fact]
	public void HeapDumpWritesTheObjectGraph()
	{
		game.Command("heap dump");
		// The dump is written to dump.nodes in the temporary cache folder, and a live HudForm is
		// expected somewhere in that graph.
		Assert.Contains("HudForm", File.ReadAllText(Path.Combine(Application.temporaryCachePath, "dump.nodes")));
		Assert.Contains("Can't find type", game.Command("heap find No.Such"));
	}

	[Fact]
	public void TutorClearsTheTutorials()
	{
		// Copied before tutor empties the shared static list, then added back so later tests still
		// have the tutorials.
		var kept = new System.Collections.Generic.List<Logic.Tutorial.TutorialDescription>(Logic.Tutorial.tutorialDescriptions);
		game.Command("tutor");
		Assert.Empty(Logic.Tutorial.tutorialDescriptions);
		Logic.Tutorial.tutorialDescriptions.AddRange(kept);
	}

	// A fault every start logged: an override and its base property both bound, and only a
	// member's first attribute counted.
	[Fact]
	public void AnOverrideBindsItsKeyOnceAndEveryAttributeOfAMemberCounts()
	{
		var text = MarkedMember.GetMarkedMembers(typeof(Gui.TextWidget), typeof(Gui.BindAttribute), true);
		// Single rather than Contains: a "rect" key found through both the override and its base
		// property would count twice.
		Assert.Single(text, marked => ((Gui.BindAttribute)marked.attribute).BindingKey == "rect");
		Assert.True(Gui.AttributeBindings.Get(typeof(Gui.ButtonWidget)).ContainsKey("font_normal"));
	}

	[Fact]
	public void NameLogsInAsTheGivenNameThenBack()
	{
		game.Home();
		ReconnectAndPlay("name Newcomer");
		// The server keeps no hero for that name: the new-hero screens.
		Assert.NotNull(game.Open<Gui.SelectStyleForm>(30));
		game.Home();
		ReconnectAndPlay("name");
		// With no argument, name returns to the usual login, whose hero is named Player.
		Assert.True(game.RunUntil(() => Logic.GameData.hero.name == "Player", 30));
	}

	[Fact]
	public void NodeAndGuestReconnectAndLogInAgain()
	{
		foreach (string line in new[] { "node 0", "guest" })
		{
			game.Home();
			ReconnectAndPlay(line);
			Assert.NotNull(game.Open<Gui.TaskQuests.TaskQuestPanel>(30));
		}
	}
}
