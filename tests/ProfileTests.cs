using System.Linq;
using Xunit;

// The profile (HUD settings button) and the social login it offers; the sign-in services stand in
// as not signed in.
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
		// Two friends confirmed (get.sn_gif): the first reward, for one friend, is ready.
		Assert.Equal("button", state.ActiveTag);
		game.Tap(invites.FindDescendantByName("button_take"));
		Assert.True(game.RunUntil(() => state.ActiveTag == "progress", 5));
		Assert.Equal(1, Logic.GameData.invitesData.userInvites.lastRewardFriendCount);
		game.Tap(invites.FindDescendantByName("button_invite"));
		Assert.NotNull(game.Open<Gui.SnLoginForm>(5));
		game.Home();
	}

	[Fact]
	public void ASharedPostsLinkBringsTheShareReward()
	{
		game.Home();
		// Opened by the link of a post, then sent when the hero is in (as after get.hero).
		Common.Platform.OnHandleOpenURL("http://share.invalid/?t=token", "fb");
		Common.Platform.SendWallPostURL(Logic.GameData.hero.id);
		Gui.SharingRewardForm form = game.Open<Gui.SharingRewardForm>(5);
		Assert.True(game.RunUntil(() => !form.FindDescendantByName("fail").Visible, 5));
		// get.last_tbr at login: no best reward given yet today, so the best one is offered.
		Assert.Equal(30, Gui.SharingRewardForm.BestRewardMoney);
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
	[Fact]
	public void DailyRewardOpensOnceTheMapIsUpAndTakePaysIt()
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
	}
	// A network the hero is signed in to, with two friends (the sign-in stand-ins refuse, so no real one is).
	private sealed class SignedInNetwork : SocialApi
	{
		public SignedInNetwork()
		{
			_isLogin = true;
		}

		public override string GetLocalizedName()
		{
			return "Network";
		}

		public override void FriendRequest(System.Action<System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>> callback)
		{
			callback(new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>
			{
				new System.Collections.Generic.Dictionary<string, string> { { "name", "Ann" }, { "id", "11" }, { "id2", "11" } },
				new System.Collections.Generic.Dictionary<string, string> { { "name", "Bob" }, { "id", "12" }, { "id2", "12" } },
			});
		}
	}

	[Fact]
	public void AddInvitesListsTheNetworksFriendsToInvite()
	{
		game.Home();
		game.Tap(Gui.Map.MapForm.Get().FindDescendantByName("yacht"));
		game.Open<Gui.InviteFriendsForm>(5);
		Gui.Widget.Spawn<Gui.AddInvitesForm>().SetSn(new SignedInNetwork());
		Gui.AddInvitesForm form = game.Open<Gui.AddInvitesForm>(5);
		Assert.Equal(new[] { "Ann", "Bob" }, form.SelectDescendantsByType<Gui.AddInvitesFriendSlotWidget>().Select(slot => ((Gui.TextWidget)slot.FindDescendantByName("text_player")).Text));
		game.Tap(form.FindDescendantByName("check_all"));
		Assert.True(form.SelectDescendantsByType<Gui.AddInvitesFriendSlotWidget>().All(slot => slot.IsChecked()));
		game.Home();
	}
}
