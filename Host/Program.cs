// The program's start: does Unity's part for GameCore (the scene's objects and the frame loop) beside the game-server stand-in.
//
// Settings (environment variables): GAME_SERVER_HTTP_PORT and GAME_SERVER_PORT, the stand-in's ports (default 8080 and
// 9339, the ones config/netConfig names); GAME_HOME (default: .run beside the Resources folder, where the run's data goes)
// and the other settings of stubs/UnityEngine/Application.cs. Lines on standard input are console commands ("?" lists them),
// run once the map screen is open; the program ends after the last one has run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

internal static class Program
{
    private static int Main()
    {
        Scene.Settings(Path.Combine(Scene.Root(), ".run"));

        GameServer.Server server = new GameServer.Server(new GameServer.ServerOptions
        {
            HttpPort = Port("GAME_SERVER_HTTP_PORT", 8080),
            GamePort = Port("GAME_SERVER_PORT", 9339),
            DataDir = Path.Combine(Application.persistentDataPath, "server")
        });
        server.Start();

        Scene.Load();

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread input = new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null)
                lines.Enqueue(line);
            lines.Enqueue(null);
        });
        input.IsBackground = true;
        input.Start();

        HashSet<Gui.Form> opened = new HashSet<Gui.Form>();
        bool ended = false;
        bool mapOpened = false;
        for (int frame = 0; !ended && !PlayerLoop.QuitRequested; frame++)
        {
            PlayerLoop.RunFrame();
            // Start has read netConfig by now; the server's own address stands in for it when the ports were set.
            if (frame == 0)
                GameCore.Instance.GameConfig.Config = server.ConfigUrl;
            Gui.Form.ForEach(form =>
            {
                if (opened.Add(form))
                    System.Console.WriteLine("Form opened: " + form.GetType().Name);
            });
            // Typed lines wait until the map screen has opened, so that they run on the game's data.
            Gui.Map.MapForm map = Gui.Map.MapForm.Get();
            mapOpened = mapOpened || (map != null && map.GetAge() == Gui.Widget.Age.Constructed);
            if (!mapOpened)
                continue;
            string command, arguments, text;
            while (!ended && lines.TryDequeue(out text))
            {
                ended = text == null;
                if (!ended && global::Console.ExtractWord(text, out command, out arguments))
                    global::Console.ExecuteCommand(command, arguments, System.Console.WriteLine);
            }
        }
        PlayerLoop.SendApplicationQuit();
        server.Stop();
        return 0;
    }

    private static int Port(string setting, int fallback)
    {
        int port;
        return int.TryParse(Environment.GetEnvironmentVariable(setting), out port) ? port : fallback;
    }
}

/// <summary>The scene's objects, as Unity loads them; the tests load it too.</summary>
public static class Scene
{
    /// <summary>GAME_HOME (where a run writes) unless it is set, and GAME_RESOURCES, the checkout's Resources.</summary>
    public static void Settings(string home)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HOME")))
            Environment.SetEnvironmentVariable("GAME_HOME", home);
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_RESOURCES")))
            Environment.SetEnvironmentVariable("GAME_RESOURCES", Path.Combine(Root(), "Resources"));
    }

    /// <summary>The GUI object first, so that GuiSystem wakes and starts before GameCore; the event system turns the mouse into the GUI's touches.</summary>
    public static void Load()
    {
        new GameObject("GUI", typeof(Camera), typeof(Gui.GuiSystem));
        new GameObject("EventSystem", typeof(EventSystem), typeof(GuiSystemInputModule));
        GameObject core = new GameObject("GameCore", typeof(GameCore), typeof(WwwDownloader), typeof(Localization), typeof(Ext.MarketingStatistics.StatisticsManager));
        core.GetComponent<Localization>().language = "en_US";
    }

    /// <summary>The folder above the program that holds Resources (the checkout).</summary>
    public static string Root()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "Resources")))
                return dir.FullName;
        }
        return Directory.GetCurrentDirectory();
    }
}
