using System.Linq;
using Xunit;

// The city's roulette, the totalizator and the game modes the server only pushes to (cars,
// dungeons, the atomic game, collections), against the game-server stand-in.
[Collection("game")]
public class MiniGameTests
{
	private readonly GameFixture game;

	public MiniGameTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void PushedCarsDungeonsAtomicGameAndCollectionsReachTheGameData()
	{
		game.Home();
		game.Server.Push("car.list", "{\"list\":[{\"id\":6001,\"fid\":6002}]}");
		game.Server.Push("dng.list", "{\"list\":[{\"id\":6003,\"lvl\":3}]}");
		game.Server.Push("atom.info", "{\"lvl\":4,\"rf\":10}");
		game.Server.Push("colls.list", "{\"list\":{\"list\":[{\"id\":6004,\"ttl\":5,\"c\":[1,2]}]}}");
		Assert.True(game.RunUntil(() => Logic.GameData.getCollectionData(6004) != null, 5));
		Assert.Equal(6002, Logic.GameData.hero.findCar(6001).fid);
		Assert.Equal(3, Logic.GameData.findDungeon(6003).lvl);
		Assert.Equal(4, Logic.GameData.atomicGame.lvl);
		Assert.Equal(5, Logic.GameData.getCollectionData(6004).ttl);
	}

	// A spin takes its tickets and shows the server's prize, which the claim gives the hero.
	[Fact]
	public void RouletteSpinShowsTheServersPrizeAndClaimsIt()
	{
		game.Home();
		Logic.HeroData hero = Logic.GameData.hero;
		int level = hero.lvl, tickets = hero.mechRewardCoins;
		hero.lvl = Logic.Roulette.RouletteModel.MinHeroLevel;
		try
		{
			game.Tap(game.OpenFromCity<Gui.Roulette.RouletteForm>("btn_roulette").FindDescendantByName("SpinButton"));
			Gui.Roulette.RoulettePrizeForm prize = game.Open<Gui.Roulette.RoulettePrizeForm>(15);
			Assert.Equal(tickets - Logic.Roulette.RouletteModel.SpinPrice, hero.mechRewardCoins);
			Logic.RewardData won = Logic.Roulette.RouletteModel.SpinInfo.Prize;
			int money = hero.money, stars = hero.stars, exp = hero.exp;
			game.Tap(prize.FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Logic.Roulette.RouletteModel.SpinInfo.CanSpin && Logic.Roulette.RouletteModel.SpinInfo.Prize == null
				&& hero.money == money + won.money && hero.stars == stars + won.stars && hero.exp == exp + won.exp, 5));
		}
		finally
		{
			Logic.GameData.hero.lvl = level;
		}
	}

	/// <summary>
	/// The totalizator's start form, opened from the hot news that a login of the kept hero brings about the
	/// server's tote; their "don't show" box is unticked first, so that the next login brings them again.
	/// </summary>
	private Gui.TotalizatorStartForm OpenToteFromTheNews()
	{
		game.Restart();
		Gui.HotNewsForm news = game.Open<Gui.HotNewsForm>(10);
		game.Tap(news.FindDescendantByName("button_checkbox"));
		game.Tap(news.FindDescendantByName("button"));
		Gui.TotalizatorStartForm tote = game.Open<Gui.TotalizatorStartForm>(5);
		// The day's reward, while it is offered, stands over the tote: taken first.
		if (Gui.Form.Query(f => f is Gui.DailyRewardForm) is Gui.DailyRewardForm reward)
			game.Tap(reward.FindDescendantByName("button_ok"));
		return tote;
	}

	[Fact]
	public void TotalizatorFromTheHotNewsShowsTheServersTote()
	{
		Assert.Contains("6543", ((Gui.TextWidget)OpenToteFromTheNews().FindDescendantByName("jackpot")).Text);
		game.Home();
	}

	[Fact]
	public void TotalizatorStakeIsSentAndThePreviousToteShowsItsWinner()
	{
		game.Tap(OpenToteFromTheNews().FindDescendantByName("button_stakes"));
		Gui.TotalizatorStakesForm stakes = game.Open<Gui.TotalizatorStakesForm>(5);
		Gui.Widget events = stakes.FindDescendantByName("events_stack");
		Assert.True(game.RunUntil(() => events.FirstChild != null, 5));
		Gui.TotalizatorStakeEventWidget firstEvent = (Gui.TotalizatorStakeEventWidget)events.FirstChild.Value;
		// The tote's events (events 0 and 1 of its mask) show their names and descriptions.
		Assert.Empty(GuiTests.Unfilled(stakes));
		// Staked up to the tote's most steps (each raise noted), the button shows its lock, whose image is there.
		Gui.TotalizatorStakeButtonWidget stake = (Gui.TotalizatorStakeButtonWidget)firstEvent.buttonsStack.FirstChild.Value;
		int logged = game.Logged.Count;
		for (int step = 0; step < 5; step++)
		{
			game.Tap(stake);
			if (step > 0)
				game.Tap(game.Open<Gui.TotalizatorNotifyForm>(5).FindDescendantByName("button_ok"));
		}
		Assert.Equal(Gui.ButtonWidget.State.Disabled, stake.GetState());
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("not found!"));
		game.Tap(stakes.FindDescendantByName("button_save"));
		// tote.setsts answers with the stakes the server keeps for the tote.
		Logic.ToteData tote = Logic.GameData.getTote(6001);
		Assert.True(game.RunUntil(() => tote.stk != null && tote.stk.Exists(stake => stake.heroId == 4002 && stake.eventId == 0 && stake.value > 0), 5));
		game.Tap(game.Open<Gui.TotalizatorStartForm>(5).FindDescendantByName("button_prev"));
		Gui.TotalizatorResultsForm results = game.Open<Gui.TotalizatorResultsForm>(5);
		// The jackpot's winner heads the winners' row (a winner's background, frame 0; empty slots take 1 or 2).
		Gui.Widget winners = results.FindDescendantByName("winners_stack");
		Assert.Equal(0u, ((Gui.ImageWidget)winners.FirstChild.Value.FindDescendantByName("player_bg")).ImageFrame);
		Assert.NotEqual(0u, ((Gui.ImageWidget)winners.FirstChild.Next.Value.FindDescendantByName("player_bg")).ImageFrame);
		Assert.Equal(4002, Logic.GameData.getTote(6000).pc[0].heroId);
		game.Home();
	}

	/// <summary>The board's type at x, y with the two cells a and b swapped.</summary>
	private static IMiniGameBoard.TokenType At(IMiniGameBoard board, int x, int y, int[] a, int[] b)
	{
		if (x == a[0] && y == a[1]) { x = b[0]; y = b[1]; }
		else if (x == b[0] && y == b[1]) { x = a[0]; y = a[1]; }
		IToken token = x < 0 || y < 0 || x > 7 || y > 7 ? null : board.TokenAt(x, y);
		return token == null || token.Type == IMiniGameBoard.TokenType.GEAR ? IMiniGameBoard.TokenType.NONE : token.Type;
	}

	/// <summary>Two neighbour cells whose swap lines up three of a kind, or null.</summary>
	private static int[][] FindMatchingSwap(IMiniGameBoard board)
	{
		for (int x = 0; x < 8; x++)
			for (int y = 0; y < 8; y++)
				foreach (int[] b in new[] { new[] { x + 1, y }, new[] { x, y + 1 } })
				{
					int[] a = { x, y };
					if (At(board, b[0], b[1], a, a) == IMiniGameBoard.TokenType.NONE || At(board, x, y, a, a) == IMiniGameBoard.TokenType.NONE)
						continue;
					foreach (int[] c in new[] { a, b })
						for (int i = -2; i <= 0; i++)
						{
							IMiniGameBoard.TokenType t = At(board, c[0], c[1], a, b);
							if (t != IMiniGameBoard.TokenType.NONE && Enumerable.Range(i, 3).All(k => At(board, c[0] + k, c[1], a, b) == t))
								return new[] { a, b };
							if (t != IMiniGameBoard.TokenType.NONE && Enumerable.Range(i, 3).All(k => At(board, c[0], c[1] + k, a, b) == t))
								return new[] { a, b };
						}
				}
		return null;
	}

	/// <summary>The tokens the board counted in the last frame of its game (the finish's reply sets the server's).</summary>
	private int counted;

	/// <summary>Keeps the board's count while the game runs; holds at no frame.</summary>
	private bool Count()
	{
		if (Gui.MusBoxForm.IsGameInProcess)
			counted = Gui.MusBoxForm.coins;
		return false;
	}

	/// <summary>A click on cell x, y of the board (row 0 at the bottom).</summary>
	private void TapCell(Gui.Widget area, int x, int y)
	{
		Geom2d.Rect rect = area.ScreenRect;
		Geom2d.Vector at = (new Geom2d.Vector(rect.X + (x + 0.5f) * rect.Width / 8, rect.Y + (7.5f - y) * rect.Height / 8) * Gui.GuiSystem.Scale + Gui.GuiSystem.Translation) * GuiScreenInfo.AvRatio();
		UnityEngine.Input.mousePosition = new UnityEngine.Vector3(at.x, GuiScreenInfo.Height - at.y, 0);
		UnityEngine.Input.SetMouseButton(0, true);
		game.RunUntil(Count, 0.1);
		UnityEngine.Input.SetMouseButton(0, false);
		game.RunUntil(Count, 0.1);
	}

	// The music box opens from level 5: below it the HUD's button says so, and the levels fights win open it.
	[Fact]
	public void MusBoxOpensOnceFightsRaiseTheLevelToFive()
	{
		game.Home();
		if (Logic.GameData.hero.lvl < Logic.HeroData.MINIGAME_REQUIRED_LEVEL)
		{
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_musbox"));
			Assert.Equal("The music box opens at level 5.", MailTests.Texts(game.Open<Gui.MessageForm>(5), "label_text").Single());
			game.Home();
		}
		BattleTests.ReachLevel(game, Logic.HeroData.MINIGAME_REQUIRED_LEVEL);
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_musbox"));
		Assert.NotNull(game.Open<Gui.MusBoxForm>(5));
		game.Home();
	}

	/// <summary>The board's token types, row by row.</summary>
	private static string Tokens(IMiniGameBoard board)
	{
		int[] none = { -9, -9 };
		return string.Concat(Enumerable.Range(0, 64).Select(i => (char)('a' + (int)At(board, i % 8, i / 8, none, none))));
	}

	/// <summary>
	/// A music-box game opened from the HUD and played to its end (each move raises a row of blockers, turnsToBlock 1,
	/// until the board runs out of moves): its first board, the super score the bar started at and the game's own.
	/// </summary>
	private Gui.MusBoxForm Play(out string tokens, out int started, out int scored)
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_musbox"));
		Gui.MusBoxForm form = game.Open<Gui.MusBoxForm>(5);
		IMiniGameBoard board = ((Gui.MinigameBoardWidget)form.FindDescendantByName("minigameboard")).GameBoard;
		Gui.Widget area = form.FindDescendantByName("anim_area"), lockFill = form.FindDescendantByName("locking_fill");
		int[][] swap;
		Assert.True(game.RunUntil(() => Gui.MusBoxForm.IsGameInProcess && board.TokenAt(7, 7) != null && !board.IsAnythingInAction, 10));
		tokens = Tokens(board);
		started = Gui.MusBoxForm.superscore;
		// A swap ends the token's selection, whatever frame its animation is at.
		Assert.Null(game.ExceptionLogged(() =>
		{
			for (int move = 0; move < 16; move++)
			{
				Assert.True(game.RunUntil(() => Count() || !Gui.MusBoxForm.IsGameInProcess || board.TokenAt(7, 7) != null && !lockFill.ConsumeTouches && !board.IsAnythingInAction, 10));
				if (!Gui.MusBoxForm.IsGameInProcess || (swap = FindMatchingSwap(board)) == null)
					break;
				TapCell(area, swap[0][0], swap[0][1]);
				TapCell(area, swap[1][0], swap[1][1]);
				Assert.True(move > 0 || game.RunUntil(() => Gui.MusBoxForm.coins > 0, 5));
			}
		}));
		// m3.fnsh sent the game's history, the tokens and the super score the board counted.
		Assert.True(game.RunUntil(() => Count() || !Gui.MusBoxForm.IsGameInProcess, 15));
		scored = Gui.MusBoxForm.currentSuperscore;
		return form;
	}

	// Each game starts on a new board, at the super score the games before left; the bar full, the game shows the
	// super prize (drumsticks) and starts over. The shop sells for the tokens and exchanges those left; a combo's
	// steps find their sounds.
	[Fact]
	public void MusBoxGamesStartOnNewBoardsAndFillTheSuperPrizeBarAndTheShopSellsAndExchangesTheTokens()
	{
		BattleTests.ReachLevel(game, Logic.HeroData.MINIGAME_REQUIRED_LEVEL);
		int logged = game.Logged.Count, owned = Logic.GameData.hero.items.Count(item => item.protoId == 2001), score = -1;
		string last = null;
		Gui.MusBoxForm form;
		for (int played = 0; ; played++)
		{
			Assert.True(played < 15, "The super prize bar is not full after " + played + " games.");
			form = Play(out string tokens, out int started, out int scored);
			Assert.NotEqual(last, tokens);
			Assert.True(score < 0 || started == score, started + " after " + score);
			last = tokens;
			score = started + scored;
			// The shop list comes in after the game's prize form, if any.
			Assert.True(game.RunUntil(() => Gui.WaitForm.getWaitingRequests().Length == 0 && form.FindDescendantByName("musboxshop").Visible, 10));
			Gui.MusBoxPrizeForm prize = (Gui.MusBoxPrizeForm)Gui.Form.Query(f => f is Gui.MusBoxPrizeForm);
			Assert.Equal(score >= Gui.MusBoxConfig.superprizeAmount, prize != null);
			if (prize != null)
			{
				game.Tap(prize.FindDescendantByName("button_ok"));
				break;
			}
		}
		Assert.Equal(0, Gui.MusBoxForm.superscore);
		Assert.Equal(owned + 1, Logic.GameData.hero.items.Count(item => item.protoId == 2001));
		Assert.DoesNotContain(game.Logged.Skip(logged), line => line.Contains("Failed to get Resource"));
		Assert.True(counted > 20);
		Assert.Equal(counted, Gui.MusBoxForm.coins);
		// The shop's item for 20 of the tokens: m3.buy takes them and gives the hero the item.
		owned++;
		game.Tap(form.FindDescendant<Gui.MusBoxShopSlotWidget>(slot => slot.Proto != null).buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Gui.MusBoxForm.coins == counted - 20 && Logic.GameData.hero.items.Count(item => item.protoId == 2001) == owned + 1, 5));
		// Leaving the shop exchanges the tokens left at the rate m3.fnsh offered (50 money for 25).
		int money = Logic.GameData.hero.money;
		game.Tap(form.FindDescendantByName("button_exit"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money + (counted - 20) * 2, 5));
		game.Home();
	}
}
