using System.Linq;
using System.Collections.Generic;
using BattleSerializer;
using BattleSerialiser;
using Xunit;

// Fights: the attack button's enemy search, the fight the server starts, the record downloaded
// from the battle server and replayed by the battle controller up to its result.
[Collection("game")]
public class BattleTests
{
	private readonly GameFixture game;

	public BattleTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>The enemy search from the HUD's attack button, with the hero ready to fight.</summary>
	internal static Gui.FindEnemyForm OpenEnemySearch(GameFixture game)
	{
		// An energy drink gives the hero a fight's energy, as the server keeps it, and a license a fight when none is left.
		BankTests.BuyDrink(game);
		if (Logic.GameData.hero.fights == 0)
			BuyLicense(game);
		// Other tests' fights set the hero's rest time and mark the kept search's enemies as fought.
		Logic.GameData.hero.atm = 0;
		Logic.GameData.ClearFightList();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_attack"));
		return game.Open<Gui.FindEnemyForm>(5);
	}

	/// <summary>
	/// Wins NPC fights from the HUD's attack button until the hero has that level, as a person would:
	/// an energy drink when the energy is short of a fight's, a license when no fight is left, OK on
	/// each level-up.
	/// </summary>
	internal static void ReachLevel(GameFixture game, int level)
	{
		while (Logic.GameData.hero.lvl < level)
		{
			int before = Logic.GameData.hero.lvl;
			WinNpcFight(game);
			if (Logic.GameData.hero.lvl > before)
				game.Tap(game.Open<Gui.LevelUpForm>(10).FindDescendantByName("button_ok"));
			game.Home();
		}
	}

	/// <summary>An NPC fight from the HUD's attack button won and left (energy and a fight bought first when short).</summary>
	internal static void WinNpcFight(GameFixture game)
	{
		game.Home();
		int exp = Logic.GameData.hero.exp;
		if (Logic.GameData.hero.energy < Logic.BattleHandler.FIGHT_ENERGY_COST)
			BankTests.BuyDrink(game);
		if (Logic.GameData.hero.fights == 0)
			BuyLicense(game);
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_attack"));
		Gui.FindEnemyForm find = game.Open<Gui.FindEnemyForm>(5);
		// A fought NPC stays in the kept search, its fight disabled: the find button searches anew.
		if (!game.RunUntil(() => find.FindDescendant<Gui.FindEnemySlotWidget>(s => s.getData() is Logic.NPCSearchData && s.CanFight) != null, 3))
		{
			var button = (Gui.ButtonWidget)find.FindDescendantByName("button_find");
			Assert.True(game.RunUntil(() => button.GetState() == Gui.ButtonWidget.State.Normal, 10));
			game.Tap(button);
		}
		Gui.BattleArenaForm arena = new BattleTests(game).FightFromSearch<Logic.NPCSearchData>(find, true);
		Assert.True(game.RunUntil(() => arena.FindDescendantByName("win_message").Visible, 20));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.exp > exp, 5));
		game.Tap(arena.FindDescendantByName("button_exit"));
		// A tap beside the search's widgets goes back to the map.
		game.Tap(game.Open<Gui.FindEnemyForm>(5).FindDescendantByName("label_regionname"));
	}

	// A won fight that brings the exp to expNext raises the level: update.lup, asked once, brings the
	// next level with its expNext and training point, which LevelUpForm shows; no more is asked.
	[Fact]
	public void AFightWonToExpNextRaisesTheLevelOnce()
	{
		Logic.HeroData hero = Logic.GameData.hero;
		int level = hero.lvl, ups = hero.ups, expNext = hero.expNext;
		int before = game.Logged.Count;
		while (hero.exp < expNext)
			WinNpcFight(game);
		Gui.LevelUpForm form = game.Open<Gui.LevelUpForm>(10);
		Assert.NotNull(form);
		Assert.Equal(Common.TextManager.Singleton.ParseAndFormat("LEVEL_UP_TEXT", level + 1), ((Gui.TextWidget)form.FindDescendantByName("label_level")).Text);
		Assert.Equal(new[] { level + 1, ups + 1 }, new[] { hero.lvl, hero.ups });
		Assert.True(hero.expNext > hero.exp);
		game.RunUntil(() => false, 3);
		Assert.Single(game.Logged.Skip(before), line => line.Contains("\"c\":\"update.lup\""));
		game.Tap(form.FindDescendantByName("button_ok"));
		game.Home();
	}

	/// <summary>A fight license (id 4) bought from the license shop of the HUD's fights bar.</summary>
	internal static void BuyLicense(GameFixture game)
	{
		int fights = Logic.GameData.hero.fights;
		BankTests.TapHudBar(game, "fights_bar");
		Gui.LicenseShopForm shop = game.Open<Gui.LicenseShopForm>(5);
		Gui.LicenseSlotWidget license = null;
		Assert.True(game.RunUntil(() => (license = shop.FindDescendant<Gui.LicenseSlotWidget>(s => s.Proto != null && s.Proto.id == 4)) != null, 5));
		game.Tap(license.buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.fights > fights, 5));
		game.Home();
	}

	private Gui.BattleArenaForm FightFromSearch<T>(Gui.FindEnemyForm find, bool toEnd)
	{
		// The slots show their enemies one by one, each after its delay and fade.
		Gui.Widget fight = null;
		Assert.True(game.RunUntil(() => find != null && (fight = find.FindDescendant<Gui.FindEnemySlotWidget>(s => s.getData() is T)?.FindDescendantByName("button_fight")) != null && Shown(fight), 10));
		game.Tap(fight);
		return Arena(toEnd);
	}

	private static bool Shown(Gui.Widget widget)
	{
		for (; widget != null; widget = widget.Parent)
			if (!widget.Visible)
				return false;
		return true;
	}

	// The arena once it is open; once the fight runs, the end button plays the record to its end at once.
	private Gui.BattleArenaForm Arena(bool toEnd)
	{
		Gui.BattleArenaForm arena = game.Open<Gui.BattleArenaForm>(10);
		Assert.NotNull(arena);
		if (toEnd && game.RunUntil(() => Battle.BattleController.instance.IsInBattle(), 5))
			game.Tap(arena.FindDescendantByName("button_end"));
		return arena;
	}

	private void Leave(Gui.BattleArenaForm arena)
	{
		game.Tap(arena.FindDescendantByName("button_exit"));
		game.Home();
	}

	// The won fight's reward, as the win screen shows it, reaches the hero with the fight's reply, which
	// takes the 2 energy the fight button shows.
	[Fact]
	public void NpcFightFromTheSearchIsReplayedToTheWin()
	{
		Gui.FindEnemyForm find = OpenEnemySearch(game);
		int exp = Logic.GameData.hero.exp, money = Logic.GameData.hero.money, energy = Logic.GameData.hero.energy;
		// The fight screen names the NPC on its side as the search lists it.
		Gui.ButtonWidget listed = null;
		Assert.True(game.RunUntil(() => (listed = find.FindDescendant<Gui.FindEnemySlotWidget>(s => s.getData() is Logic.NPCSearchData)?.FindDescendantByName("username_btn") as Gui.ButtonWidget)?.Text.Length > 0, 10));
		string name = listed.Text;
		Gui.BattleArenaForm arena = FightFromSearch<Logic.NPCSearchData>(find, true);
		Gui.TeamViewWidget right = arena.FindDescendantByName("stats2").FindDescendantByType<Gui.TeamViewWidget>();
		Assert.True(game.RunUntil(() => right.username.Text == name, 10));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.energy == energy - 2, 5));
		Assert.True(game.RunUntil(() => arena.FindDescendantByName("win_message").Visible, 20));
		Assert.Equal("Player!", ((Gui.TextWidget)arena.FindDescendantByName("win_message_username")).Text);
		string shown = ((Gui.TextWidget)arena.FindDescendantByName("win_reward_text")).Text;
		Assert.StartsWith(Logic.GameData.hero.money - money + "<nbsp0><image=textures/common/icons/icon_money_big", shown);
		Assert.Contains(" " + (Logic.GameData.hero.exp - exp) + "<nbsp0><image=textures/common/icons/icon_xp_big", shown);
		Leave(arena);
	}

	// A hero made with a new name fights in its own name and look: its won NPC fights pay it the money and
	// exp the win screen shows and raise its level. The kept hero is played again after.
	[Fact]
	public void ANewHeroWinsNpcFightsInItsOwnNameAndLevelsUpByThem()
	{
		game.NewHero("Rocker2", "urban_area");
		try
		{
			Assert.True(game.RunUntil(() => Logic.GameData.hero.name == "Rocker2", 30));
			Logic.HeroData hero = Logic.GameData.hero;
			Gui.FindEnemyForm find = OpenEnemySearch(game);
			int exp = hero.exp, money = hero.money;
			Gui.BattleArenaForm arena = FightFromSearch<Logic.NPCSearchData>(find, false);
			Gui.TeamViewWidget left = arena.FindDescendantByName("stats1").FindDescendant<Gui.TeamViewWidget>(view => true);
			Assert.True(game.RunUntil(() => left.username.Text == "Rocker2" && left.hero_port.battleUnit != null, 10));
			var own = (HeroSerializer)left.hero_port.battleUnit.getSerializer();
			Assert.True(hero.isSameLook(own.Sex, own.ClassID, own.Equip, own.Colors));
			game.Tap(arena.FindDescendantByName("button_end"));
			Assert.True(game.RunUntil(() => arena.FindDescendantByName("win_message").Visible, 20));
			Assert.Equal("Rocker2!", ((Gui.TextWidget)arena.FindDescendantByName("win_message_username")).Text);
			Assert.True(game.RunUntil(() => hero.exp > exp && hero.money > money, 5));
			string shown = ((Gui.TextWidget)arena.FindDescendantByName("win_reward_text")).Text;
			Assert.StartsWith(hero.money - money + "<nbsp0><image=textures/common/icons/icon_money_big", shown);
			Assert.Contains(" " + (hero.exp - exp) + "<nbsp0><image=textures/common/icons/icon_xp_big", shown);
			Leave(arena);
			ReachLevel(game, 2);
		}
		finally
		{
			game.Home();
			game.Restart();
		}
	}

	[Fact]
	public void LostFightAgainstAHeroShowsTheFailInfo()
	{
		Gui.BattleArenaForm arena = null;
		Gui.BattleFailInfoForm fail = null;
		// The record is replayed hit by hit, each hit with its damage effect.
		Assert.Null(game.ExceptionLogged(() =>
		{
			arena = FightFromSearch<Logic.SearchHero>(OpenEnemySearch(game), false);
			fail = game.Open<Gui.BattleFailInfoForm>(20);
		}));
		Assert.NotNull(fail);
		game.Tap(fail.FindDescendantByName("button_ok"));
		Leave(arena);
	}

	// With no fights left a fight opens the license shop instead, which lists the server's offers.
	[Fact]
	public void NoFightsLeftOpensTheLicenseShopWithItsOffers()
	{
		BankTests.BuyDrink(game);
		Logic.GameData.hero.fights = 0;
		Logic.GameData.hero.atm = 0;
		Logic.GameData.ClearFightList();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_attack"));
		Gui.FindEnemyForm find = game.Open<Gui.FindEnemyForm>(5);
		Gui.Widget fight = null;
		Assert.True(game.RunUntil(() => (fight = find.FindDescendant<Gui.FindEnemySlotWidget>(s => s.getData() != null)?.FindDescendantByName("button_fight")) != null && Shown(fight), 10));
		game.Tap(fight);
		Gui.LicenseShopForm shop = game.Open<Gui.LicenseShopForm>(5);
		Assert.NotNull(shop);
		Gui.LicenseSlotWidget license = null;
		Assert.True(game.RunUntil(() => (license = shop.FindDescendant<Gui.LicenseSlotWidget>(s => s.Proto != null && s.Proto.id == 4)) != null, 5));
		// The license's price in the list (20 money) is shown and taken; the fight comes with it.
		Assert.StartsWith("20", ((Gui.TextWidget)license.FindDescendantByName("price_text_box")).Text);
		int money = Logic.GameData.hero.money;
		game.Tap(license.buyButton);
		game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money - 20 && Logic.GameData.hero.fights > 0, 5));
		game.Home();
	}

	// The find button's search costs the hero's level in money, as the button says.
	[Fact]
	public void SearchOfTheFindButtonTakesItsMoney()
	{
		Gui.FindEnemyForm find = OpenEnemySearch(game);
		var button = (Gui.ButtonWidget)find.FindDescendantByName("button_find");
		Assert.True(game.RunUntil(() => button.GetState() == Gui.ButtonWidget.State.Normal, 10));
		int money = Logic.GameData.hero.money, level = Logic.GameData.hero.lvl;
		Assert.Contains(level + "", button.Text);
		game.Tap(button);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money - level, 5));
		game.Home();
	}

	[Fact]
	public void ConsoleBattleReplaysTheRecord()
	{
		game.Home();
		game.Command("battle 4003");
		Gui.BattleArenaForm arena = Arena(true);
		Assert.True(game.RunUntil(() => arena.FindDescendantByName("win_message").Visible, 20));
		Leave(arena);
	}

	// LeaveArenaCmd walks a living unit off and waits for the end of its move.
	[Fact]
	public void AUnitWalkingOffTheArenaLetsTheReplayGoOn()
	{
		game.Home();
		var battle = new BattleSerializer.BattleSerializer { arenaId = 4001, teamsName = new[] { "", "" } };
		battle.teams.Add(new List<UnitSerializer> { new HeroSerializer { Id = 0, Name = "Player", Hp = 100, HpMax = 100, Hid = 1, Equip = new short[] { 1, 1, 1, 1, 1, 1, 1 }, Colors = new byte[7] } });
		battle.teams.Add(new List<UnitSerializer> { new NPCSerializer { Id = 1, Hp = 60, HpMax = 60, ProtoId = 4001 } });
		battle.commands.Add(new ArenaCmdSerializer(SerializeHelper.CMD_LEAVE_ARENA) { owner = 1 });
		battle.commands.Add(new CommandSerializer(SerializeHelper.CMD_WIN) { owner = 0 });
		var output = new ObjectOutput();
		battle.writeExternal(output);

		Logic.BattleHandler.onBattleLoad(output.getRawData(), false, 4009, false, true, null, 0);
		Gui.BattleArenaForm arena = Arena(false);
		Assert.True(game.RunUntil(() => arena.FindDescendantByName("win_message").Visible, 20));
		Leave(arena);
	}

	// A reward holding both factory resources and cars reads back as it was written.
	[Fact]
	public void RewardWithResourcesAndCarsReadsBack()
	{
		var prize = new PrizeSerializer { money = 5,
			resources = new List<ResourceSerializer> { new ResourceSerializer(2, 3, 4) },
			cars = new List<CarSerializer> { new CarSerializer(7, 1, 2) } };
		var read = WrittenAndReadBack(prize);

		Assert.Equal(4, read.resources[0].count);
		Assert.Equal(7, read.cars[0].carId);
	}

	private static PrizeSerializer WrittenAndReadBack(PrizeSerializer prize)
	{
		var output = new ObjectOutput();
		prize.writeExternal(output);
		var input = new ObjectInput();
		input.init(output.getRawData(), false, 0);
		var read = new PrizeSerializer();
		read.readExternal(input);
		return read;
	}

	// A reward written again after one of its fields went to zero reads back as the second write.
	[Fact]
	public void RewardWrittenAgainAfterAFieldWentToZeroReadsBack()
	{
		var prize = new PrizeSerializer { exp = 3, money = 5 };
		prize.writeExternal(new ObjectOutput());
		prize.exp = 0;
		var read = WrittenAndReadBack(prize);

		Assert.Equal(0, read.exp);
		Assert.Equal(5, read.money);
	}

	// In a JSON reply an inline part whose keys are all absent is absent, as in a binary one: an
	// NPC fight without managed data is downloaded, not stepped.
	[Fact]
	public void NpcStartReplyWithoutManagedDataHasNone()
	{
		var reply = new Logic.NetworkEventResponse("battle.npc_start", JsonExtention.getJsonData("{\"bid\":5,\"first\":true}"));
		var stepped = new Logic.NetworkEventResponse("battle.npc_start", JsonExtention.getJsonData("{\"bid\":5,\"is\":true,\"if\":false,\"d\":\"\",\"cp\":[],\"sd\":[],\"scn\":2}"));

		Assert.Null(reply.GetModel<Logic.ProtocolModels.BattleNpcResponseProtocolModel>().managedBattleData);
		Assert.Equal(2, stepped.GetModel<Logic.ProtocolModels.BattleNpcResponseProtocolModel>().managedBattleData.splitCommandNum);
	}
}
