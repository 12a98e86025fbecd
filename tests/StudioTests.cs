using Xunit;

// The studio (the hero's own room: stats, buffs, inventory), its gym and buff shop; the items'
// use buttons, charge and hints; the genetics lab.
[Collection("game")]
public class StudioTests
{
	private readonly GameFixture game;

	public StudioTests(GameFixture game)
	{
		this.game = game;
	}

	// An item of the test's own (ids 5001-5499) in the hero's backpack, as the client's model keeps it.
	private Logic.Item Give(int id, int proto, int type, int slot)
	{
		game.Home();
		Logic.Item item = Logic.GameData.parseItem(Logic.GameData.hero.id, new Logic.ProtocolModels.ItemProtocolModel { id = id, protoId = proto, itemType = (sbyte)type, slot = (sbyte)slot, countMini = 1 });
		Logic.HeroInventory.updateSelfInventory();
		return item;
	}

	private void TakeBack()
	{
		game.Home();
		Logic.GameData.hero.items.RemoveAll(item => item.id > 5000 && item.id < 5500);
		Logic.HeroInventory.updateSelfInventory();
	}

	// The widget of the form once the form's data update has made it.
	private T Find<T>(Gui.Widget form, System.Predicate<T> match) where T : Gui.Widget
	{
		T widget = null;
		game.RunUntil(() => (widget = form.FindDescendant(match)) != null, 10);
		return widget;
	}

	// Taps the item in the studio's inventory and the button of the use form that opens.
	private void TapItem(int id, string button)
	{
		game.Tap(Find<Gui.ItemSlotWidget>(game.OpenStudio(), s => s.Item != null && s.Item.id == id));
		game.Tap(game.Open<Gui.InventoryUseButton>(5).FindDescendantByName(button));
	}

	// The tapped stat gets a point (and the hero one dexterity more) for the point's price; the hero keeps it.
	[Fact]
	public void GymRaisesTheTappedStatForMoney()
	{
		// The studio's and the gym's stat bars show the stats' names.
		string[] stats = { "Strength", "Dexterity", "Talent", "Vitality" };
		Gui.StudioForm studio = game.OpenStudio();
		Assert.Equal(stats, MailTests.Texts(studio.FindDescendantByType<Gui.HeroAttributesWidget>(), "label"));
		game.Tap(studio.FindDescendantByName("button_training"));
		Gui.GymForm gym = game.Open<Gui.GymForm>(5);
		Assert.Equal(stats, MailTests.Texts(gym.FindDescendantByType<Gui.HeroAttributesWidget>(), "label"));
		Logic.HeroData hero = Logic.GameData.hero;
		Logic.PointsData points = Logic.GameData.getPointsData(Logic.PointsData.PointsType.TYPE_MONEY);
		int dexterity = points.getPointsStat(Logic.PointsData.PointStatsType.Dexterity), strength = points.getPointsStat(Logic.PointsData.PointStatsType.Strength);
		int money = hero.money, heroDexterity = hero.getDexterity(), heroStrength = hero.getStrength();
		Assert.StartsWith("A point costs 10", ((Gui.TextWidget)gym.FindDescendantByName("label_price")).Text);
		game.Tap(gym.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "Dexterity"));
		Assert.True(game.RunUntil(() => points.getPointsStat(Logic.PointsData.PointStatsType.Dexterity) == dexterity + 1 && hero.money == money - 10 && hero.getDexterity() == heroDexterity + 1, 5));
		Assert.Equal(strength, points.getPointsStat(Logic.PointsData.PointStatsType.Strength));
		Assert.Equal(heroStrength, hero.getStrength());
		game.Tap(gym.FindDescendantByName("button_close"));
		Assert.True(game.RunUntil(() => gym.GetAge() != Gui.Widget.Age.Constructed, 5));
		// The hero keeps the point: the gym has it after a new login.
		game.Restart();
		Assert.True(game.RunUntil(() => Logic.GameData.getPointsData(Logic.PointsData.PointsType.TYPE_MONEY).getPointsStat(Logic.PointsData.PointStatsType.Dexterity) == dexterity + 1, 5));
		game.Home();
	}

	[Fact]
	public void BuffShopListsTheClubsStimulators()
	{
		game.Tap(game.OpenStudio().FindDescendantByName("buffs_btn"));
		Gui.BuffShopForm shop = game.Open<Gui.BuffShopForm>(5);
		Assert.True(game.RunUntil(() => shop.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null && s.Proto.id == 2) != null, 5));
		game.Home();
	}

	[Fact]
	public void UsingAStimulatorTakesItFromTheInventory()
	{
		Give(5005, 5001, 4, 5);
		TapItem(5005, "use_btn");
		Assert.True(game.RunUntil(() => Logic.GameData.hero.findItem(5005) == null, 5));
		TakeBack();
	}

	[Fact]
	public void ItemHintShowsTheServersHints()
	{
		Logic.Item item = Give(5001, 5001, 4, 5);
		TapItem(5001, "button_info");
		Gui.ItemHintForm hint = game.Open<Gui.ItemHintForm>(5);
		Assert.True(game.RunUntil(() => item.hints != null && item.hints.hintsInited(), 5));
		// The form is rebuilt on the item's change and shows the server's value.
		Assert.True(game.RunUntil(() => hint.FindDescendant<Gui.TextWidget>(t => t.Text != null && t.Text.Contains("Lasts 3600")) != null, 5));
		TakeBack();
	}

	[Fact]
	public void ChargeFormLoadsTheWeaponWithTheChosenAmmo()
	{
		Logic.Weapon weapon = (Logic.Weapon)Give(5002, 5002, 1, 6);
		Give(5004, 5003, 12, 7);
		TapItem(5002, "use_btn");
		game.Tap(game.Open<Gui.ChargeForm>(5).FindDescendantByName("ammo1").FindDescendantByName("ammo_charge"));
		Assert.True(game.RunUntil(() => weapon.chrgId == 5003, 5));
		TakeBack();
	}

	// Each battle slot bought adds one for its 10 rubies.
	[Fact]
	public void BuyingBattleSlotsAddsOneForEach()
	{
		for (int bought = 0; bought < 2; bought++)
		{
			int slots = Logic.GameData.hero.bts, reals = Logic.GameData.hero.reals;
			game.Tap(Find<Gui.InventoryAddSlotButton>(game.OpenStudio(), b => true));
			game.Tap(game.Open<Gui.MessageForm_CurrencyBalance>(5).FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Logic.GameData.hero.bts == slots + 1 && Logic.GameData.hero.reals == reals - 10, 5));
		}
		game.Home();
	}

	// A backpack slot, at the end of the backpack scrolled to, adds one for the 5 rubies the login gave as its
	// price; with fewer rubies on the server (the client's stay as they are), the server refuses it.
	[Fact]
	public void BuyingABackpackSlotAddsOneAndTooFewRubiesAreRefused()
	{
		Logic.HeroData hero = Logic.GameData.hero;
		int slots = hero.slots, reals = hero.reals;
		BuyBackpackSlot();
		Assert.True(game.RunUntil(() => hero.slots == slots + 1 && hero.reals == reals - 5, 5));
		LitJson.JsonData kept = System.Linq.Enumerable.First(game.Server.Sessions(), s => s.zone != GameServer.Session.ChatZone).KeptHeader;
		kept["reals"] = 4;
		try
		{
			BuyBackpackSlot();
			// The refusal, once the purchase's own form has closed.
			Gui.Form refused = null;
			Assert.True(game.RunUntil(() => (refused = Gui.Form.Query(f => f is Gui.MessageForm && !(f is Gui.MessageForm_CurrencyBalance))) != null, 5));
			Assert.Equal("Not enough money for a slot.", MailTests.Texts(refused, "label_text")[0]);
			Assert.Equal(slots + 1, hero.slots);
		}
		finally
		{
			kept["reals"] = reals - 5;
		}
		game.Home();
	}

	private void BuyBackpackSlot()
	{
		Gui.StudioForm studio = game.OpenStudio();
		BankTests.Drag(game, studio.FindDescendantByName("scroll_iventory"), new Geom2d.Vector(0, 240));
		game.Tap(Find<Gui.InventoryAddSlotButton>(studio, b => b.Parent.Name == "backpack_slots"));
		game.Tap(game.Open<Gui.MessageForm_CurrencyBalance>(5).FindDescendantByName("button_ok"));
	}

	// A description typed in the studio's info tab is the hero's: it is there after a new login.
	[Fact]
	public void DescriptionTypedInTheStudioIsThereAfterANewLogin()
	{
		Gui.StudioForm studio = game.OpenStudio();
		game.Tap(studio.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "info"));
		game.Type((Gui.EditBoxWidget)studio.FindDescendantByName("label_info"), "Bass since 1999");
		game.Tap(studio.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "inventory"));
		game.Restart();
		studio = game.OpenStudio();
		game.Tap(studio.FindDescendant<Gui.ButtonWidget>(b => b.Tag == "info"));
		var box = (Gui.EditBoxWidget)studio.FindDescendantByName("label_info");
		Assert.True(game.RunUntil(() => box.EditWidget.Text == "Bass since 1999", 5));
		game.Home();
	}

	[Fact]
	public void AbilityHintShowsTheServersHints()
	{
		Logic.Ability ability = new Logic.Ability { protoId = 5010, lvl = 1 };
		Logic.GameData.hero.abilities.Add(ability);
		game.Tap(Find<Gui.AbilitySlotWidget>(game.OpenStudio(), a => a.getData() == ability));
		Gui.AbilityHintForm hint = game.Open<Gui.AbilityHintForm>(5);
		Assert.True(game.RunUntil(() => ability.HintData != null && ability.HintData.hintsInited(), 5));
		// The form is rebuilt on the ability's change and shows the server's damage.
		Assert.True(game.RunUntil(() => hint.FindDescendant<Gui.TextWidget>(t => t.Text != null && t.Text.Contains("Deals") && t.Text.Contains("7") && !t.Text.Contains("{dmg}")) != null, 5));
		Logic.GameData.hero.abilities.Remove(ability);
		game.Home();
	}

	// The lab opens from the city at level 6, which won fights reach (a level-up asks for the hero's jars).
	private Gui.GeneticsForm OpenGenetics()
	{
		game.Home();
		BattleTests.ReachLevel(game, 6);
		Gui.GeneticsForm form = game.OpenFromCity<Gui.GeneticsForm>("btn_genetic");
		game.RunUntil(() => !Logic.GameData.waitingStemCellsData, 5);
		game.Settle();
		return form;
	}

	// The game left for a while and taken up again: the client takes the server's clock.
	private void Resume()
	{
		UnityEngine.PlayerLoop.SendApplicationPause(true);
		UnityEngine.PlayerLoop.SendApplicationPause(false);
		game.RunUntil(() => false, 1);
	}

	// A locked flask slot is bought for the list's price and a jar fills in it, too dear to speed up for the stars
	// the hero has; full once the stand-in's clock has passed its hour, Collect pays 10 cells for each jar the shelf
	// shows. The next jar, a minute and a half before its end, is filled for one minute's stars.
	[Fact]
	public void GeneticsSlotBoughtFillsAJarInItsTimeOrForItsStarsAndCollectPaysTheJarsShown()
	{
		Logic.StemCellsData cells = Logic.GameData.stemCellsData;
		Logic.HeroData hero = Logic.GameData.hero;
		System.Func<Gui.GeneticsShelfWidget> shelf = () => Gui.GeneticsForm.Get().FindDescendantByType<Gui.GeneticsShelfWidget>();
		System.Func<bool> filling = () => Gui.GeneticsForm.Get().FindDescendantByType<Gui.GeneticsDeviceWidget>().Stage == Gui.GeneticsDeviceWidget.States.IN_PROGRESS;
		BattleTests.ReachLevel(game, 6);
		Assert.True(game.RunUntil(() => cells.ap > 0, 5));
		BankTests.StarsFor(game, cells.ap);
		try
		{
			Gui.GeneticsForm lab = OpenGenetics();
			int slots = cells.sc, price = cells.sp, reals = hero.reals, shown = shelf().ReadyFlaskCount;
			game.Tap(Find<Gui.LockedFlaskWidget>(lab, f => true));
			game.Tap(game.Open<Gui.MessageForm_CurrencyBalance>(5).FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => cells.sc == slots + 1 && hero.reals == reals - price, 5));
			Assert.True(game.RunUntil(filling, 10));
			int stars = hero.stars;
			game.Tap(lab.FindDescendantByName("button_accel"));
			Assert.NotNull(game.Open<Gui.MessageForm>(5));
			Assert.Equal(stars, hero.stars);
			lab = OpenGenetics();
			GameServer.GameHandler.Moved = (cells.ft + 5) * 1000L - GameServer.GameHandler.Now();
			Resume();
			Assert.True(game.RunUntil(() => shelf().ReadyFlaskCount == shown + 1, 10));
			int stemCells = hero.cells;
			game.Tap(lab.FindDescendantByName("collect_button"));
			Assert.True(game.RunUntil(() => hero.cells == stemCells + 10 * (shown + 1) && shelf().ReadyFlaskCount == 0, 5));
			Assert.True(game.RunUntil(filling, 10));
			GameServer.GameHandler.Moved += cells.ft * 1000L - 90000 - GameServer.GameHandler.Now();
			Resume();
			game.Tap(lab.FindDescendantByName("button_accel"));
			Assert.True(game.RunUntil(() => hero.stars == stars - cells.ap && shelf().ReadyFlaskCount == 1, 10));
			Assert.Null(game.ExceptionLogged(() => Assert.NotNull(OpenGenetics())));
		}
		finally
		{
			GameServer.GameHandler.Moved = 0;
			Resume();
			game.Home();
		}
	}

	// The genetics shop sells its 50 stem cells for 5 rubies (items.xml).
	[Fact]
	public void GeneticsShopSellsTheStemCellOffer()
	{
		game.Tap(OpenGenetics().FindDescendantByName("button_buy"));
		Gui.GeneticsShopForm shop = game.Open<Gui.GeneticsShopForm>(5);
		Gui.ShopSlotWidget cells = null;
		Assert.True(game.RunUntil(() => (cells = shop.FindDescendant<Gui.ShopSlotWidget>(s => s.Proto != null && s.Proto.id == 5005)) != null, 5));
		int stemCells = Logic.GameData.hero.cells, reals = Logic.GameData.hero.reals;
		game.Tap(cells.buyButton);
		// The lab behind the shop shows the new count with its panel's effect.
		Assert.Null(game.ExceptionLogged(() =>
		{
			game.Tap(game.Open<Gui.ShopBuyMessageForm>(5).FindDescendantByName("button_ok"));
			Assert.True(game.RunUntil(() => Logic.GameData.hero.cells == stemCells + 50 && Logic.GameData.hero.reals == reals - 5, 5));
		}));
		game.Home();
	}

	// A rival's studio, opened from the enemy search's name button; its actions panel's slot of that type.
	private T RivalAction<T>() where T : Gui.Studio.ActionsPanel.HeroActionSlotWidget
	{
		Gui.FindEnemyForm find = BattleTests.OpenEnemySearch(game);
		Gui.Widget name = null;
		Assert.True(game.RunUntil(() => (name = find.FindDescendant<Gui.FindEnemySlotWidget>(s => s.getData() is Logic.SearchHero)?.FindDescendantByName("username_btn")) != null && name.Visible && name.Parent.Visible, 10));
		game.Tap(name);
		Gui.StudioForm studio = game.Open<Gui.StudioForm>(10);
		return Find<T>(studio, w => w.GetHeroData() != null);
	}

	// The rival ticked as a friend stands in the notepad's friends under its name with the comment typed,
	// until it is deleted there.
	[Fact]
	public void RivalsStudioAddsTheHeroToTheNotepad()
	{
		Gui.Studio.ActionsPanel.AddNoteWidget note = RivalAction<Gui.Studio.ActionsPanel.AddNoteWidget>();
		int friends = Logic.GameData.getFriendsCount();
		game.Tap(note);
		Gui.AddNotepadForm add = game.Open<Gui.AddNotepadForm>(5);
		game.Tap(add.FindDescendantByName("checkbox_friend"));
		game.Type((Gui.EditBoxWidget)add.FindDescendantByName("editbox_comment"), "Plays bass");
		game.Tap(add.FindDescendantByName("button_add"));
		Assert.True(game.RunUntil(() => Logic.GameData.getFriendsCount() == friends + 1, 5));
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
		Gui.NotepadForm notepad = game.Open<Gui.NotepadForm>(5);
		game.Tap(System.Linq.Enumerable.First(MailTests.W<Gui.ButtonGroupWidget>(notepad, "button_tabs").Buttons, b => b.Tag == "fnds"));
		Gui.NotepadItemWidget rival = Find<Gui.NotepadItemWidget>(notepad, row => row.Visible && System.Array.Exists(MailTests.Texts(row, "label_friend_name"), name => name.Contains("Rival")));
		Assert.Equal(new[] { "Plays bass" }, MailTests.Texts(rival, "label_friend_desc"));
		// The rival has no session: offline for a while.
		Assert.True(game.RunUntil(() => System.Linq.Enumerable.Single(MailTests.Texts(rival, "label_friend_status")).EndsWith(" ago"), 5));
		friends = Logic.GameData.getFriendsCount();
		game.Tap(rival.FindDescendantByName("button_friend_delete"));
		// The notepad asks for the list again: the server's has the rival no more.
		Assert.True(game.RunUntil(() => Logic.GameData.getFriendsCount() == friends - 1, 5));
		game.Settle();
		Assert.Equal(friends - 1, Logic.GameData.getFriendsCount());
		Assert.DoesNotContain(MailTests.Texts(notepad, "label_friend_name"), name => name.Contains("Rival"));
		game.Home();
	}

	// The letter goes to the rival under the name the search showed.
	[Fact]
	public void RivalsStudioWritesALetterToTheHero()
	{
		Gui.Studio.ActionsPanel.SendMailWidget mail = RivalAction<Gui.Studio.ActionsPanel.SendMailWidget>();
		game.Tap(mail);
		Gui.NewMailForm form = game.Open<Gui.NewMailForm>(5);
		Assert.Equal("Rival", ((Gui.EditBoxWidget)form.FindDescendantByName("editbox_addressee")).EditWidget.Text);
		game.Home();
	}

	// From level 10 another hero's studio (Rocky's, from his name in his letter) offers a VIP gift: Give takes
	// vip_donate's 10 rubies, and the message shows its 30 days and their end; a second gift ends 30 days later.
	[Fact]
	public void AnotherHerosStudioGivesHimVipForItsPrice()
	{
		BattleTests.ReachLevel(game, 10);
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
		Gui.NotepadForm notepad = game.Open<Gui.NotepadForm>(5);
		game.Tap(System.Linq.Enumerable.First(MailTests.W<Gui.ButtonGroupWidget>(notepad, "button_tabs").Buttons, b => b.Tag == "all"));
		game.TapLink(Find<Gui.TextWidget>(notepad, t => t.Visible && t.Name == "label_mail_desc" && t.Text.Contains("Rocky")), "hero_id");
		Gui.StudioForm studio = game.Open<Gui.StudioForm>(10);
		game.Tap(Find<Gui.Studio.ActionsPanel.DonateVipWidget>(studio, w => w.GetHeroData() != null));
		int reals = Logic.GameData.hero.reals;
		game.Tap(game.Open<Gui.DonateVipForm>(5).FindDescendantByName("donate"));
		Gui.MessageForm given = game.Open<Gui.MessageForm>(5);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.reals == reals - 10, 5));
		Assert.Equal("You gave <b>Rocky</b> VIP for <b>30</b> days, until <b>" + System.DateTime.UtcNow.AddDays(30).ToString("dd.MM.yyyy") + "</b>.", Assert.Single(MailTests.Texts(given, "label_text")));
		game.Tap(given.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Gui.Form.Query(f => f is Gui.MessageForm || f is Gui.DonateVipForm) == null, 5));
		game.Tap(Find<Gui.Studio.ActionsPanel.DonateVipWidget>(studio, w => w.GetHeroData() != null));
		game.Tap(game.Open<Gui.DonateVipForm>(5).FindDescendantByName("donate"));
		Assert.EndsWith(" until <b>" + System.DateTime.UtcNow.AddDays(60).ToString("dd.MM.yyyy") + "</b>.", Assert.Single(MailTests.Texts(game.Open<Gui.MessageForm>(5), "label_text")));
		game.Home();
	}

	// A hero the stand-in keeps has his own level for another: a new hero ticks Player (his studio from the rating)
	// as a friend, and the notepad's friends show Player's level.
	[Fact]
	public void AnotherHeroSeesTheKeptHerosOwnLevel()
	{
		game.Home();
		int level = Logic.GameData.hero.lvl;
		game.NewHero("Viewer");
		try
		{
			Assert.True(game.RunUntil(() => Logic.GameData.hero?.name == "Viewer", 30));
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_rating"));
			Gui.RatingForm rating = game.Open<Gui.RatingForm>(5);
			Gui.RatingItemWidget row = null;
			game.Settle();
			Assert.True(game.RunUntil(() => (row = rating.FindDescendant<Gui.RatingItemWidget>(r => r.worldVisible && System.Array.Exists(MailTests.Texts(r, "label_username"), t => t.Contains(">Player<")))) != null, 5));
			game.Tap(row.FindDescendantByName("touch_area"));
			game.Tap(rating.FindDescendantByName("hero_touch"));
			game.Tap(Find<Gui.Studio.ActionsPanel.AddNoteWidget>(game.Open<Gui.StudioForm>(10), w => w.GetHeroData() != null));
			Gui.AddNotepadForm add = game.Open<Gui.AddNotepadForm>(5);
			game.Tap(add.FindDescendantByName("checkbox_friend"));
			game.Tap(add.FindDescendantByName("button_add"));
			// The new hero's notepad button offers its important letter first.
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
			Assert.NotNull(game.Open<Gui.ImportantMailForm>(5));
			game.Home();
			game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_notepad"));
			Gui.NotepadForm notepad = game.Open<Gui.NotepadForm>(5);
			game.Tap(System.Linq.Enumerable.First(MailTests.W<Gui.ButtonGroupWidget>(notepad, "button_tabs").Buttons, b => b.Tag == "fnds"));
			Gui.NotepadItemWidget player = Find<Gui.NotepadItemWidget>(notepad, r => r.Visible && System.Array.Exists(MailTests.Texts(r, "label_friend_name"), name => name.Contains("Player")));
			Assert.Equal(new[] { level.ToString() }, MailTests.Texts(player, "label_friend_level"));
		}
		finally
		{
			game.Home();
			game.Restart();
		}
	}

	[Fact]
	public void RivalsStudioAttacksTheHero()
	{
		game.Tap(RivalAction<Gui.Studio.ActionsPanel.AttackWidget>());
		Assert.NotNull(game.Open<Gui.BattleArenaForm>(10));
		game.Home();
	}
}
