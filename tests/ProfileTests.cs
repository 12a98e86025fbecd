using System.Linq;
using Xunit;

// The profile (HUD settings button) and the social login it offers; the sign-in services stand in
// as not signed in, and Google+ signs in by itself in the editor.
[Collection("game")]
public class ProfileTests
{
	private readonly GameFixture game;

	public ProfileTests(GameFixture game)
	{
		this.game = game;
	}

	private Gui.ProfileForm OpenProfile()
	{
		game.Home();
		game.Tap(Gui.Hud.HudForm.Get().FindDescendantByName("button_settings"));
		return game.Open<Gui.ProfileForm>(5);
	}

	[Fact]
	public void SignUpOffersTheNetworksAndARefusedLoginKeepsTheGuest()
	{
		Gui.ProfileForm profile = OpenProfile();
		game.Tap(profile.FindDescendantByName("SignUpButton"));
		Gui.MigrateDialogForm migrate = game.Open<Gui.MigrateDialogForm>(5);
		game.Tap(migrate.FindDescendantByName("button_fb"));
		Assert.True(game.RunUntil(() => migrate.GetAge() == Gui.Widget.Age.Destroyed, 5));
		Assert.IsType<GuestSocialApi>(GameCore.MainSocialApi);
		Assert.False(SocialApi.InstanceOf<FacebookSocialApi>().isLogin);
	}

	[Fact]
	public void ANetworkOfTheProfileListLeadsToTheSameSignUp()
	{
		Gui.Widget list = OpenProfile().FindDescendantByName("connectStack");
		game.Tap(list.FirstChild.Value.FindDescendantByName("connect"));
		Assert.NotNull(game.Open<Gui.MigrateDialogForm>(5));
		game.Home();
	}

	[Fact]
	public void LogOutAsksThenReconnectsToTheLoginForm()
	{
		game.Tap(OpenProfile().FindDescendantByName("LogOutButton"));
		game.Tap(game.Open<Gui.ConfirmDialogForm>(5).FindDescendantByName("button_ok"));
		Gui.LoginForm login = game.Open<Gui.LoginForm>(30);
		game.Tap(login.FindDescendantByName("button_login"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.name == "Player", 30));
	}

	[Fact]
	public void TheYachtOpensTheInvitesWhoseRewardIsTakenAndWhoseInviteAsksForANetwork()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("yacht"));
		Gui.InviteFriendsForm invites = game.Open<Gui.InviteFriendsForm>(5);
		var state = (Gui.SwitchWidget)invites.FindDescendantByName("switch_progress_button");
		// Two friends confirmed (get.sn_gif): the first reward, 100 money for one friend, is ready.
		Assert.Equal("button", state.ActiveTag);
		int money = Logic.GameData.hero.money;
		game.Tap(invites.FindDescendantByName("button_take"));
		Assert.True(game.RunUntil(() => state.ActiveTag == "progress" && Logic.GameData.hero.money == money + 100, 5));
		Assert.Equal(1, Logic.GameData.invitesData.userInvites.lastRewardFriendCount);
		game.Tap(invites.FindDescendantByName("button_invite"));
		Assert.NotNull(game.Open<Gui.SnLoginForm>(5));
		// The rewarded friend counts no more among the confirmed ones after a new login: no second Take.
		game.Restart();
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("yacht"));
		Assert.Equal("progress", ((Gui.SwitchWidget)game.Open<Gui.InviteFriendsForm>(5).FindDescendantByName("switch_progress_button")).ActiveTag);
		game.Home();
	}

	/// <summary>The network's friends to invite, from the yacht's Invite and the network's button (Google+ signs in by itself).</summary>
	private Gui.AddInvitesForm AddInvites()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("yacht"));
		game.Tap(game.Open<Gui.InviteFriendsForm>(5).FindDescendantByName("button_invite"));
		game.Tap(game.Open<Gui.SnLoginForm>(5).FindDescendant<Gui.ButtonWidget>(b => b.Name == "connect" && b.Text == "Google+"));
		return game.Open<Gui.AddInvitesForm>(5);
	}

	[Fact]
	public void ASharedPostsLinkBringsTheShareReward()
	{
		game.Home();
		// Opened by the link of a post, then sent when the hero is in (as after get.hero).
		Common.Platform.OnHandleOpenURL("http://share.invalid/?t=token", "fb");
		Common.Platform.SendWallPostURL(Logic.GameData.hero.id);
		int money = Logic.GameData.hero.money;
		Gui.SharingRewardForm form = game.Open<Gui.SharingRewardForm>(5);
		Assert.True(game.RunUntil(() => !form.FindDescendantByName("fail").Visible, 5));
		// get.last_tbr at login: no best reward given yet today, so the best one is offered and paid.
		Assert.Equal(30, Gui.SharingRewardForm.BestRewardMoney);
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money + 30, 5));
		game.Home();
	}

	[Fact]
	public void RateUsOkIsRemembered()
	{
		game.Home();
		Gui.RateUsForm.Spawn();
		game.Tap(game.Open<Gui.RateUsForm>(5).FindDescendantByName("button_ok"));
		Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("RateUsDone", 0));
		UnityEngine.PlayerPrefs.DeleteKey("RateUsDone");
	}
	// Once the map is up the day's login reward opens by itself; Take pays the prize it shows (day 1 of the
	// stand-in's get.ll_reward.json: 10 money). The hot news open over it: closed, kept for the next login.
	// The hero keeps what Take and a purchase left: a new login shows the same money, rubies, level and items.
	[Fact]
	public void DailyRewardOpensOnceTheMapIsUpAndTakePaysItAndANewLoginKeepsIt()
	{
		game.Restart();
		Gui.DailyRewardForm form = game.Open<Gui.DailyRewardForm>(10);
		Gui.HotNewsForm news = game.Open<Gui.HotNewsForm>(10);
		game.Tap(news.FindDescendantByName("button_checkbox"));
		game.Tap(news.FindDescendantByName("button_close"));
		Assert.Contains(Logic.GameRender.FormatAsMoney(10, 9), ((Gui.TextWidget)form.FindDescendantByName("label_today")).Text);
		int money = Logic.GameData.hero.money;
		game.Tap(form.FindDescendantByName("button_ok"));
		Assert.True(game.RunUntil(() => Logic.GameData.hero.money == money + 10, 5));
		game.Home();
		ShopTests.Buy(game, game.OpenFromCity<Gui.CityShopForm>("btn_shop"), 2001, 30);
		Logic.HeroData hero = Logic.GameData.hero;
		int[] kept = { hero.money, hero.reals, hero.lvl };
		int[] items = hero.items.Select(item => item.id).OrderBy(id => id).ToArray();
		game.Restart();
		hero = Logic.GameData.hero;
		Assert.Equal(kept, new[] { hero.money, hero.reals, hero.lvl });
		Assert.Equal(items, hero.items.Select(item => item.id).OrderBy(id => id));
		game.Home();
	}
	// The network's login has a hero once one is kept under it, and the test is the only one to keep it there:
	// signing up with it again, the last step, opens the conflict form, in which the guest stays.
	[Fact]
	public void KeepingTheHeroThroughGooglePlusComesBackToItWhoseInvitesGoOutAndASecondSignUpFindsItThere()
	{
		game.Home();
		int hero = Logic.GameData.hero.id;
		game.Tap(OpenProfile().FindDescendantByName("SignUpButton"));
		// Google+ signs in by itself in the editor; the player keeps this hero under its login.
		game.Tap(game.Open<Gui.MigrateDialogForm>(5).FindDescendantByName("button_g+"));
		game.Tap(game.Open<Gui.MigrateConfirmForm>(10).FindDescendantByName("button_left"));
		// The game reconnects under the network's login, to the same hero.
		Assert.True(game.RunUntil(() => Gui.Map.MapForm.Get() == null, 10));
		Assert.True(game.RunUntil(() => Gui.Map.MapForm.Get() != null && Logic.GameData.hero.id == hero, 30));
		Assert.IsType<GooglePlusSocialApi>(GameCore.MainSocialApi);
		try
		{
			Gui.AddInvitesForm form = AddInvites();
			Assert.NotEmpty(form.SelectDescendantsByType<Gui.AddInvitesFriendSlotWidget>());
			int offered = form.SelectDescendantsByType<Gui.AddInvitesFriendSlotWidget>().Count();
			game.Tap(form.FindDescendantByName("check_all"));
			Assert.True(form.SelectDescendantsByType<Gui.AddInvitesFriendSlotWidget>().All(slot => slot.IsChecked()));
			// The invite (the editor's network sends the first friend's alone) logs no exception; the friend
			// invited waits for his confirmation, and the next list offers him no more.
			Assert.Null(game.ExceptionLogged(() =>
			{
				game.Tap(form.FindDescendantByName("button_invite"));
				Assert.True(game.RunUntil(() => form.GetAge() == Gui.Widget.Age.Destroyed, 5));
				game.Settle();
			}));
			Assert.Equal(offered - 1, AddInvites().SelectDescendantsByType<Gui.AddInvitesFriendSlotWidget>().Count());
		}
		finally
		{
			// Back to the guest, as the console's "guest" and PLAY do.
			game.Home();
			game.Command("guest");
			game.Tap(game.Open<Gui.LoginForm>(30).FindDescendantByName("button_login"));
			Assert.True(game.RunUntil(() => GameCore.MainSocialApi is GuestSocialApi && Gui.Map.MapForm.Get() != null && Logic.GameData.hero.id == hero, 30));
			game.Home();
		}
		// The network's login has the hero now: the conflict form offers it, under its name and level,
		// beside the guest's, which the player keeps.
		game.Tap(OpenProfile().FindDescendantByName("SignUpButton"));
		game.Tap(game.Open<Gui.MigrateDialogForm>(5).FindDescendantByName("button_g+"));
		Gui.MigrateConflictForm conflict = game.Open<Gui.MigrateConflictForm>(10);
		Assert.Equal("<size=+2>Player</size> (level " + Logic.GameData.hero.lvl + ")", ((Gui.ButtonWidget)conflict.FindDescendantByName("button_right")).Text);
		game.Tap(conflict.FindDescendantByName("button_left"));
		Assert.True(game.RunUntil(() => conflict.GetAge() == Gui.Widget.Age.Destroyed, 5));
		Assert.IsType<GuestSocialApi>(GameCore.MainSocialApi);
		game.Home();
	}
}
