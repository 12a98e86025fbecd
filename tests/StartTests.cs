using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start as Unity runs it: the scene's GUI and GameCore objects and the frame loop, against the
// game-server stand-in, up to the map screen.
public class StartTests
{
	[Fact]
	public void StartConnectsLogsInAndOpensTheMapScreen()
	{
		string home = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_HOME", home);
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			if (Directory.Exists(Path.Combine(dir.FullName, "Resources")))
			{
				Environment.SetEnvironmentVariable("GAME_RESOURCES", Path.Combine(dir.FullName, "Resources"));
				break;
			}
		}
		var server = new GameServer.Server(new GameServer.ServerOptions { HttpPort = 0, GamePort = 0 });
		server.Start();
		try
		{
			new GameObject("GUI", typeof(Camera), typeof(Gui.GuiSystem));
			var core = new GameObject("GameCore", typeof(GameCore), typeof(WwwDownloader), typeof(Localization));
			core.GetComponent<Localization>().language = "en_US";
			PlayerLoop.RunFrame();
			// netConfig names the default ports; the test's server took free ones.
			GameCore.Instance.GameConfig.Config = server.ConfigUrl;
			DateTime end = DateTime.UtcNow.AddSeconds(60);
			while (DateTime.UtcNow < end && Gui.Form.Query(form => form is Gui.TaskQuests.TaskQuestPanel) == null)
				PlayerLoop.RunFrame();

			Assert.NotNull(Gui.Map.MapForm.Get());
			Assert.NotNull(Gui.Hud.HudForm.Get());
			Assert.NotNull(Gui.Form.Query(form => form is Gui.TaskQuests.TaskQuestPanel));
		}
		finally
		{
			PlayerLoop.SendApplicationQuit();
			server.Stop();
			Directory.Delete(home, true);
		}
	}
}
