/*
 * A profile dialog that shows the signed-in user's name, network logo and avatar, plus toggles for
 * sound, ambient sound and push messages. It also has buttons for achievements, leaderboards,
 * sign-up and logout, and login widgets for other social networks. Each toggle's handler writes
 * straight to `SoundManager`, `GameSettings` or `Parse.pushState`. A static list holds every
 * constructed form until it is destroyed, so the static `OnPushStateChange` can refresh all open
 * forms. Push state is shown as a read-only image on iOS and as a check box elsewhere.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using static Config;
using Social;
using Logic;
using Audio;

namespace Gui
{
    public class ProfileForm : DialogForm
    {
        [BindWidget("label_username")]
        private TextWidget _txt_userName;

        [BindWidget("social_logo")]
        private ImageWidget _social_logo;

        [BindWidget("social_logo_touch")]
        private TouchAreaWidget _social_logo_touch;

        [BindWidget("SignUpButton")]
        private ButtonWidget _signUpButton;

        [BindWidget("LogOutButton")]
        private ButtonWidget _logOutButton;

        [BindWidget("connectStack")]
        private StackWidget _connectStack;

        [BindWidget("image_avatar")]
        private ImageWidget _img_avatar;

        /// <summary>
        /// On iOS this image shows frame 0 when push is allowed and frame 1 otherwise; on other
        /// platforms it is hidden and the check box below is used.
        /// </summary>
        [BindWidget("img_push_message")]
        public ImageWidget _img_push_message;

        [BindWidget("ckb_push_message")]
        public CheckBoxWidget _ckb_push_message;

        [BindWidget("ckb_sound_mute")]
        private CheckBoxWidget _ckb_sound_mute;

        [BindWidget("ckb_ambient_mute")]
        private CheckBoxWidget _ckb_ambient_mute;

        [BindWidget("image_logo_leaderboards")]
        private ImageWidget _image_logo_leaderboards;

        [BindWidget("button_show_all_leaderboards")]
        private ButtonWidget _btn_show_all_leaderboards;

        [BindWidget("image_logo_achievements")]
        private ImageWidget _image_logo_achievements;

        [BindWidget("button_show_achievements")]
        private ButtonWidget _btn_show_achievements;

        /// <summary>
        /// Forms are added at the end of `_OnConstructed` and removed in `_OnDestroy`.
        /// </summary>
        private static readonly List<ProfileForm> InstanceList = new List<ProfileForm>();

        /// <summary>
        /// `true` marks push as allowed, and `false` as disallowed by option, the same state the
        /// check box sets when unticked. Every open form's image or check box is updated to match.
        /// </summary>
        public static void OnPushStateChange(bool isPushEnable)
        {
            foreach(var profile in InstanceList)
            {
                if(Platform.iOS)
                {
                    profile._img_push_message.ImageFrame = (uint)(isPushEnable ? 0 : 1);
                }
                else
                {
                    profile._ckb_push_message.SetStatus(isPushEnable ? CheckBoxWidget.Status.Checked : CheckBoxWidget.Status.Unchecked);
                }
            }
            // The global state is written even when no form is open.
            Parse.pushState = isPushEnable ? Parse.PushState.PS_ALLOWED : Parse.PushState.PS_DISALLOWED_BY_OPTION;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("ProfileForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // No callback is passed, so the current main network gets no login widget here.
            SpawnSupplementaryLoginWidgets(_connectStack);

            var userData = GameCore.MainSocialApi.GetOwnerUserData();
            if (userData != null)
            {
                // Names longer than 27 characters are cut to 24 plus "...", keeping 27 characters
                // shown. A 30-character name shows its first 24 characters and "...", while a name
                // of exactly 27 is shown whole.
                if(userData.userName.Length > 27)
                {
                    string userName = userData.userName.Substring(0, 24) + "...";
                    _txt_userName.Text = userName;
                }
                else
                {
                    _txt_userName.Text = userData.userName;
                }
            }
            _social_logo.ImageFrame = SocialNetworkLogo.GetFrameIndex(GameCore.MainSocialApi);
            _ckb_sound_mute.SetState(CheckBoxWidget.State.Normal);
            // The check box is inverted relative to mute: Checked means sound plays, so
            // `SoundManager.Mute == true` shows Unchecked.
            var soundMuteStatus = SoundManager.Mute ? CheckBoxWidget.Status.Unchecked : CheckBoxWidget.Status.Checked;
            Log.i("SoundMute = " + SoundManager.Mute);
            _ckb_sound_mute.SetStatus(soundMuteStatus);
            _ckb_sound_mute.pressed += _onPressSound;

            _ckb_ambient_mute.SetState(CheckBoxWidget.State.Normal);
            var ambientMuteStatus = SoundManager.MuteAmbient ? CheckBoxWidget.Status.Unchecked : CheckBoxWidget.Status.Checked;
            Log.i("AmbientMute = " + SoundManager.MuteAmbient);
            _ckb_ambient_mute.SetStatus(ambientMuteStatus);
            _ckb_ambient_mute.pressed += _onPressAmbient;

            // On iOS the state is only displayed. Elsewhere the check box is interactive only once
            // the main tutorial is finished; before that it is disabled and gets no press handler.
            if(Platform.iOS)
            {
                _ckb_push_message.Visible = false;
                _img_push_message.Visible = true;
                _img_push_message.ImageFrame = (uint)(Parse.pushState == Parse.PushState.PS_ALLOWED ? 0 : 1);
            }
            else
            {
                _img_push_message.Visible = false;
                if(TutorialForm.isMainTutorialFinished)
                {
                    _ckb_push_message.SetState(CheckBoxWidget.State.Normal);
                    _ckb_push_message.SetStatus(Parse.pushState == Parse.PushState.PS_ALLOWED ? CheckBoxWidget.Status.Checked : CheckBoxWidget.Status.Unchecked);
                    _ckb_push_message.pressed += _onPressPush;
                }
                else
                {
                    _ckb_push_message.SetState(CheckBoxWidget.State.Disabled);
                }
            }
            ButtonUtil.SetPressHandler(_signUpButton, _OnButtonPress_Signup);
            ButtonUtil.SetPressHandler(_logOutButton, _OnButtonPress_Logout);
            ButtonUtil.SetPressHandler(_btn_show_achievements, _ShowAchievements);
            ButtonUtil.SetPressHandler(_btn_show_all_leaderboards, _ShowAllLeaderBoards);

            // Enables or disables the achievement and leaderboard buttons according to the
            // platform network's login.
            _updateShowGC();

            //order image
            var texture = userData != null ? userData.avatarImage : null;
            if (texture != null)
            {
                _img_avatar.Image = texture;
            }

            // The logo tap only acts for guest accounts, showing a hint at the touch position.
            _social_logo_touch.tapped += (widget) =>
            {
                if (GameCore.MainSocialApi is GuestSocialApi)
                {
                    HintHelper.ShowSimpleHintId(widget.LastTouchPos, "PROFILE_FORM_GUEST_ICON_HINT");
                }
            };

            // Registered last, so `OnPushStateChange` only reaches forms whose widgets are fully
            // set up.
            InstanceList.Add(this);
        }

        protected override void _OnDestroy()
        {
            InstanceList.Remove(this);
            base._OnDestroy();
        }

        /// <summary>
        /// The buttons are enabled when the platform's native network (Game Center on iOS, Google
        /// Play on Android) is the main API or its own instance is logged in. On any other platform
        /// they are disabled, and null buttons are skipped.
        /// </summary>
        private void _updateShowGC()
        {
            bool sn_is_login = false;
            if (Platform.iOS)
                sn_is_login = (GameCore.MainSocialApi.snID == SocialApi.SocialID.GameCenter || SocialApi.InstanceOf(SocialApi.SocialID.GameCenter).isLogin);
            else if (Platform.Android)
                sn_is_login = (GameCore.MainSocialApi.snID == SocialApi.SocialID.GooglePlay) || SocialApi.InstanceOf(SocialApi.SocialID.GooglePlay).isLogin;
            else
                sn_is_login = false;

            if (_btn_show_achievements != null)
            {
                _btn_show_achievements.SetState(sn_is_login ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            }
            if (_btn_show_all_leaderboards != null)
            {
                _btn_show_all_leaderboards.SetState(sn_is_login ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            }
        }

        private void _onPressSound(CheckBoxWidget wgt)
        {
            var status = wgt.GetStatus();
            // Unchecked means muted. The value is applied to `SoundManager` at once and stored as
            // a game option, so both stay in step.
            SoundManager.Mute = status == CheckBoxWidget.Status.Unchecked;
            Log.i("SoundMute = " + SoundManager.Mute);
            GameSettings.SetBoolOption(GameSettings.Options.SOUND_MUTE, status == CheckBoxWidget.Status.Unchecked);
        }
        private void _onPressAmbient(CheckBoxWidget wgt)
        {
            var status = wgt.GetStatus();
            SoundManager.MuteAmbient = status == CheckBoxWidget.Status.Unchecked;
            Log.i("AmbientMute = " + SoundManager.MuteAmbient);
            GameSettings.SetBoolOption(GameSettings.Options.SOUND_MUTE_AMBIENT, status == CheckBoxWidget.Status.Unchecked);
        }

        /// <summary>
        /// A Checked press from an unknown state, or after a refusal in the system dialog, asks for
        /// activation. Any other Checked press allows push directly. Unticking records a refusal by
        /// option, which is kept apart from a refusal in the dialog so a later tick asks again.
        /// </summary>
        private void _onPressPush(CheckBoxWidget wgt)
        {
            if (Platform.iOS)
            {
                return;
            }

            var pushState = Parse.pushState;

            if (wgt.GetStatus() == CheckBoxWidget.Status.Checked)
            {
                
                if (pushState == Parse.PushState.PS_UNKNOWN || pushState == Parse.PushState.PS_DISALLOWED_BY_DIALOG)
                {
                    // The box is reverted at once and ticked again only if the request's callback
                    // reports that push was allowed.
                    _ckb_push_message.SetStatus(CheckBoxWidget.Status.Unchecked);
                    
                    Parse.RequestActivation((isAllow)=>{
                        if(isAllow)
                        {
                            _ckb_push_message.SetStatus(CheckBoxWidget.Status.Checked);
                            Parse.pushState = Parse.PushState.PS_ALLOWED;
                        }
                        else
                        {
                            Parse.pushState = Parse.PushState.PS_DISALLOWED_BY_DIALOG;
                        }
                    });
                }
                else
                {
                    Parse.pushState = Parse.PushState.PS_ALLOWED;
                }
            }
            else
            {
                Parse.pushState = Parse.PushState.PS_DISALLOWED_BY_OPTION;
            }
        }

        /// <summary>
        /// Does nothing in the editor. On a device it opens the list only when the main API itself
        /// is the platform network and is logged in, which is stricter than the test
        /// `_updateShowGC` uses to enable the button.
        /// </summary>
        private void _ShowAchievements(ButtonWidget button)
        {
            Log.d("Show Achievements Window");
            if (Platform.Editor)
            {
                return;
            }
            else if (Platform.Android)
            {
                if ((GameCore.MainSocialApi is GooglePlaySocialApi) && GameCore.MainSocialApi.isLogin)
                    GameCore.MainSocialApi.ShowAchievements();
            }
            else if (Platform.iOS)
            {
                if ((GameCore.MainSocialApi is GameCenterSocialApi) && GameCore.MainSocialApi.isLogin)
                    GameCore.MainSocialApi.ShowAchievements();
            }
        }

        /// <summary>
        /// Uses the same platform and login tests as `_ShowAchievements`, but opens the
        /// leaderboard.
        /// </summary>
        private void _ShowAllLeaderBoards(ButtonWidget button)
        {
            Log.d("Show All LeaderBoards Window");
            if (Platform.Editor)
            {
                return;
            }
            else if (Platform.Android)
            {
                if ((GameCore.MainSocialApi is GooglePlaySocialApi) && GameCore.MainSocialApi.isLogin)
                    GameCore.MainSocialApi.ShowLeaderboard();
            }
            else if (Platform.iOS)
            {
                if ((GameCore.MainSocialApi is GameCenterSocialApi) && GameCore.MainSocialApi.isLogin)
                    GameCore.MainSocialApi.ShowLeaderboard();
            }
        }

        public override void OnUpdateState()
        {
            base.OnUpdateState();
            // The sign-up button is visible only while the main API is a guest account.
            WidgetUtil.SetVisibility(_signUpButton, (GameCore.MainSocialApi is GuestSocialApi));
        }

        private void _OnButtonPress_Signup(ButtonWidget button)
        {
            if (GameCore.CanRegister())
            {
                GameCore.Register(null);
            }
        }

        private void _OnButtonPress_Logout(ButtonWidget button)
        {
            // On confirmation the form destroys itself before logging out and reconnecting; Cancel
            // changes nothing.
            Action<bool> confirm = (bool isPositiveResponse) =>
            {
                if (isPositiveResponse)
                {
                    Destroy();
                    GameCore.Instance.Logout();
                    GameCore.Instance.Reconnect();
                }
            };

            Common.Platform.ShowQuestionDialog("LOGOUT_PLAYER_CAPTION", "LOGOUT_PLAYER_MESSAGE", "LOGOUT_PLAYER_BUTTON_YES", "LABEL_CANCEL", confirm);
        }

        public static void SpawnSupplementaryLoginWidgets(Widget container)
        {
            // The cast selects the overload with the callback parameter, passing no callback.
            SpawnSupplementaryLoginWidgets(container, (Action<SocialApi>)null);
        }
        /// <summary>
        /// For Facebook, Twitter and Google Plus, in that order, this spawns one login widget per
        /// allowed network. Without a callback, the network that is already the main API is
        /// skipped. With a callback, every allowed network is shown and each widget forwards its
        /// selection to the callback. A null container spawns nothing.
        /// </summary>
        public static void SpawnSupplementaryLoginWidgets(Widget container, Action<SocialApi> chooseSnCallback)
        {
            if (container == null)
                return;

            // `GetType()` is compared by exact type, so only the exact class of the main API is
            // skipped.
            var snType = GameCore.MainSocialApi.GetType();
            if (snType != typeof(FacebookSocialApi) || chooseSnCallback != null)
            {
                if (SocialApi.IsAllowed<FacebookSocialApi>())
                {
                    var snLogin = container.SpawnChild<SnLoginWidget>();
                    if (chooseSnCallback != null)
                    {
                        snLogin.snSelectCallback += chooseSnCallback;
                    }
                    snLogin.SetTargetApi(SocialApi.InstanceOf<FacebookSocialApi>());
                }
            }
            if (snType != typeof(TwitterSocialApi) || chooseSnCallback != null)
            {
                if (SocialApi.IsAllowed<TwitterSocialApi>())
                {
                    var snLogin = container.SpawnChild<SnLoginWidget>();
                    if (chooseSnCallback != null)
                    {
                        snLogin.snSelectCallback += chooseSnCallback;
                    }
                    snLogin.SetTargetApi(SocialApi.InstanceOf<TwitterSocialApi>());
                }
            }
            if (snType != typeof(GooglePlusSocialApi) || chooseSnCallback != null)
            {
                if (SocialApi.IsAllowed<GooglePlusSocialApi>())
                {
                    var snLogin = container.SpawnChild<SnLoginWidget>();
                    if (chooseSnCallback != null)
                    {
                        snLogin.snSelectCallback += chooseSnCallback;
                    }
                    snLogin.SetTargetApi(SocialApi.InstanceOf<GooglePlusSocialApi>());
                }
            }
        }
    }
}
