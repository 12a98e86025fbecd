using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

/// <summary>
/// The game as the host starts it (Scene.Load and the frame loop) against the game-server stand-in
/// on free ports, run once to the map screen; the tests of one collection go on from there.
/// </summary>
public class GameFixture : IDisposable
{
	public readonly GameServer.Server Server;
	/// <summary>The lines the game logged since its start, each after its type ("Error: ...", "Log: ...").</summary>
	public readonly System.Collections.Concurrent.ConcurrentQueue<string> Logged = new System.Collections.Concurrent.ConcurrentQueue<string>();
	private readonly string home = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

	public GameFixture()
	{
		Environment.SetEnvironmentVariable("GAME_HOME", home);
		Scene.Settings(home);
		Application.logMessageReceived += (text, stack, type) => Logged.Enqueue(type + ": " + text);
		Server = new GameServer.Server(new GameServer.ServerOptions { HttpPort = 0, GamePort = 0 });
		Server.Start();
		Scene.Load();
		PlayerLoop.RunFrame();
		// netConfig names the default ports; the server took free ones.
		GameCore.Instance.GameConfig.Config = Server.ConfigUrl;
		RunUntil(() => Gui.Form.Query(form => form is Gui.TaskQuests.TaskQuestPanel) != null, 60);
		Home();
	}

	/// <summary>The hero of the last login whose forms Home() met.</summary>
	private Logic.HeroData loggedIn;

	/// <summary>
	/// Runs frames until no form is opening or closing and no wait form stands (a closing modal
	/// form still takes every touch), at least for half a second.
	/// </summary>
	public void Settle()
	{
		RunUntil(() => false, 0.5);
		RunUntil(() =>
		{
			System.Collections.Generic.Stack<Gui.Widget> widgets = new System.Collections.Generic.Stack<Gui.Widget>();
			widgets.Push(Gui.GuiSystem.Root);
			while (widgets.Count > 0)
			{
				Gui.Widget widget = widgets.Pop();
				if (widget is Gui.Form && (widget is Gui.WaitForm || widget.GetAge() != Gui.Widget.Age.Constructed))
					return false;
				for (var child = widget.FirstChild; child != null; child = child.Next)
					widgets.Push(child.Value);
			}
			return true;
		});
	}

	/// <summary>Closes every form but the map screen's and settles: a test starts from the map.</summary>
	public void Home()
	{
		// A wait form closed under a pending query keeps the query waiting, and 10 s on its timeout
		// message takes every touch: let the replies in first, and drop what still waits below.
		// A level the exp has reached is asked for on the next second's tick; its form is closed with the others.
		RunUntil(() => Logic.GameData.hero.exp < Logic.GameData.hero.expNext, 3);
		RunUntil(() => Gui.WaitForm.getWaitingRequests().Length == 0, 5);
		MeetLogin();
		// A second round closes what opened as the others closed (the push prompt waits for no dialog).
		for (int round = 0; round < 2; round++)
		{
			System.Collections.Generic.List<Gui.Form> open = new System.Collections.Generic.List<Gui.Form>();
			Gui.Form.ForEach(form =>
			{
				if (!(form is Gui.Map.MapForm || form is Gui.Hud.HudForm || form is Gui.TaskQuests.TaskQuestPanel) && form.GetAge() == Gui.Widget.Age.Constructed)
					open.Add(form);
			});
			if (round > 0 && open.Count == 0)
				break;
			foreach (Gui.Form form in open)
				form.Destroy();
			Gui.WaitForm.clearWaiters();
			// A full-screen form stored the HUD in the history when it opened (the HUD may still be fading out): bring it back.
			if (Gui.Hud.HudForm.Get() == null || Gui.Hud.HudForm.Get().GetAge() != Gui.Widget.Age.Constructed)
				Gui.MainForm.RestoreFirst();
			Settle();
		}
	}

	/// <summary>
	/// The game started again for the kept hero (the console's name command, then PLAY) up to its map screen
	/// and the forms the login opens there.
	/// </summary>
	public void Restart()
	{
		Command("name");
		Tap(Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Assert.True(RunUntil(() => Logic.GameData.hero.name == "Player" && Gui.Form.Query(form => form is Gui.TaskQuests.TaskQuestPanel) != null, 30));
		MeetLogin();
	}

	/// <summary>
	/// The game started for a new hero of that name (the console's name command, then PLAY), through the style
	/// screen (the style's area tapped, when one is named) and the name screen, up to the name screen's OK.
	/// </summary>
	public void NewHero(string name, string styleArea = null)
	{
		Home();
		Command("name " + name);
		Tap(Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
		Gui.SelectStyleForm style = Open<Gui.SelectStyleForm>(30);
		if (styleArea != null)
		{
			Settle();
			Tap(style.FindDescendantByName(styleArea));
		}
		Tap(style.FindDescendantByName("button_start"));
		Gui.CreateHeroForm form = Open<Gui.CreateHeroForm>();
		MailTests.W<Gui.EditBoxWidget>(form, "name_edit").EditWidget.Text = name;
		Gui.ButtonWidget ok = MailTests.W<Gui.ButtonWidget>(form, "button_ok");
		Assert.True(RunUntil(() => ok.GetState() == Gui.ButtonWidget.State.Normal));
		Tap(ok);
	}

	/// <summary>
	/// Once a login's map is up and its main tutorial passed, what waits for that opens within a few seconds:
	/// the push messages prompt, the daily reward (when offered) and the hot news. Waits for them once a login.
	/// </summary>
	private void MeetLogin()
	{
		if (loggedIn == Logic.GameData.hero)
			return;
		loggedIn = Logic.GameData.hero;
		// The levels the hero reached while the map was away (a prize's exp) show their forms once it is up; the
		// news wait for them to close.
		RunUntil(() =>
		{
			(Gui.Form.Query(form => form is Gui.LevelUpForm && form.GetAge() == Gui.Widget.Age.Constructed) as Gui.LevelUpForm)?.Destroy();
			return Gui.DailyRewardForm._oneSecondPassed == null && Gui.Form.Query(form => form is Gui.HotNewsForm) != null;
		}, 5);
	}

	/// <summary>Runs frames until done holds or the time is up; says whether it holds.</summary>
	public bool RunUntil(Func<bool> done, double seconds = 20)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done())
		{
			if (DateTime.UtcNow > end)
				return false;
			PlayerLoop.RunFrame();
		}
		return true;
	}

	/// <summary>The open form of that type, once it is open (null if it does not open).</summary>
	public T Open<T>(double seconds = 20) where T : Gui.Form
	{
		RunUntil(() => Gui.Form.Query(form => form is T) != null, seconds);
		return (T)Gui.Form.Query(form => form is T);
	}

	/// <summary>The studio opened by the HUD's button from the map.</summary>
	public Gui.StudioForm OpenStudio()
	{
		Home();
		Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_studio"));
		return Open<Gui.StudioForm>(5);
	}

	/// <summary>The form that a button of the city menu opens, the menu opened by the HUD's city button.</summary>
	public T OpenFromCity<T>(string button) where T : Gui.Form
	{
		Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_city"));
		Gui.Map.CityButtonsForm city = Open<Gui.Map.CityButtonsForm>(5);
		Assert.NotNull(city);
		Tap(city.FindDescendantByName(button));
		return Open<T>();
	}

	/// <summary>A click of the mouse on the middle of the widget, through the GUI's input module.</summary>
	public void Tap(Gui.Widget widget)
	{
		Settle();
		Click(widget.ScreenRect.Center);
	}

	/// <summary>A click on the text's first link of that kind ("hero_id": a hero's name), where it is drawn.</summary>
	public void TapLink(Gui.TextWidget text, string kind)
	{
		Settle();
		Geom2d.Rect rect = text.ScreenRect;
		for (float y = rect.Y + 2; y < rect.Y + rect.Height; y += 4)
			for (float x = rect.X + 2; x < rect.X + rect.Width; x += 4)
				if (text.GetHint(new Geom2d.Vector(x, y), kind) > 0)
				{
					Click(new Geom2d.Vector(x, y));
					return;
				}
		Assert.Fail("The text has no link of " + kind + ".");
	}

	/// <summary>A click of the mouse on the point of the screen (in the GUI's units), through the GUI's input module.</summary>
	public void Click(Geom2d.Vector screen)
	{
		Geom2d.Vector at = (screen * Gui.GuiSystem.Scale + Gui.GuiSystem.Translation) * GuiScreenInfo.AvRatio();
		Input.mousePosition = new Vector3(at.x, GuiScreenInfo.Height - at.y, 0);
		Input.SetMouseButton(0, true);
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
		Input.SetMouseButton(0, false);
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
	}

	/// <summary>A tap on the edit box's field, then the text typed on the keyboard.</summary>
	public void Type(Gui.EditBoxWidget box, string text)
	{
		Tap(box.EditWidget);
		Input.TypeKeys(text);
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
	}

	/// <summary>Runs the steps; the first exception the log (Logged) shows meanwhile (null if none).</summary>
	public string ExceptionLogged(Action steps)
	{
		int before = Logged.Count;
		steps();
		return Logged.Skip(before).FirstOrDefault(line => line.StartsWith(LogType.Exception + ": ") || line.StartsWith(LogType.Error + ": ") && line.Contains("Exception"));
	}

	/// <summary>A line typed on the host's input: the console command's output.</summary>
	public string Command(string line)
	{
		string command, arguments;
		System.Text.StringBuilder output = new System.Text.StringBuilder();
		if (global::Console.ExtractWord(line, out command, out arguments))
			global::Console.ExecuteCommand(command, arguments, text => output.AppendLine(text));
		return output.ToString();
	}

	public void Dispose()
	{
		PlayerLoop.SendApplicationQuit();
		Server.Stop();
		Directory.Delete(home, true);
	}
}
