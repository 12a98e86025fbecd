/*
 * Shows a dialog of five social-login buttons and reports which social API was chosen. Each button
 * shares one handler, which stores the singleton for the pressed button and destroys the form.
 * Destroying the form passes the stored result to the callback given to Show. The result is null
 * if the form is destroyed without a matching press.
 */
namespace Gui
{
    using System;

    public sealed class MigrateDialogForm : DialogForm
    {
        [BindWidget("button_fb")]
        private ButtonWidget facebookButton;

        [BindWidget("button_tw")]
        private ButtonWidget twitterButton;

        [BindWidget("button_gc")]
        private ButtonWidget gameCenterButton;

        [BindWidget("button_g+")]
        private ButtonWidget googlePlusButton;

        [BindWidget("button_gp")]
        private ButtonWidget googlePlayButton;

        /// <summary>
        /// Stays null unless a bound button is pressed, so callbacks must handle null.
        /// </summary>
        private SocialApi result;
        private Action<SocialApi> callback;

        #region ButtonWidget handlers
        private void HandleButtonPress(ButtonWidget button)
        {
            if (button == this.facebookButton)
            {
                this.result = FacebookSocialApi.InstanceOf<FacebookSocialApi>();
            }
            else if (button == this.twitterButton)
            {
                this.result = TwitterSocialApi.InstanceOf<TwitterSocialApi>();
            }
            else if (button == this.gameCenterButton)
            {
                this.result = GameCenterSocialApi.InstanceOf<GameCenterSocialApi>();
            }
            else if (button == this.googlePlusButton)
            {
                this.result = GooglePlusSocialApi.InstanceOf<GooglePlusSocialApi>();
            }
            else if (button == this.googlePlayButton)
            {
                this.result = GooglePlaySocialApi.InstanceOf<GooglePlaySocialApi>();
            }

            // Runs even when no button matched, so the callback still fires, with the previous or
            // null result.
            this.Destroy();
        }

        #endregion

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // The prototype is looked up by the class name, "MigrateDialogForm".
            this.ApplyProto(GetType().Name);
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            ButtonUtil.SetPressHandler(this.facebookButton, this.HandleButtonPress);
            ButtonUtil.SetPressHandler(this.twitterButton, this.HandleButtonPress);
            ButtonUtil.SetPressHandler(this.gameCenterButton, this.HandleButtonPress);
            ButtonUtil.SetPressHandler(this.googlePlusButton, this.HandleButtonPress);
            ButtonUtil.SetPressHandler(this.googlePlayButton, this.HandleButtonPress);

            // Hidden buttons keep their press handlers; only visibility depends on the platform
            // flag.
            WidgetUtil.SetVisibility(this.gameCenterButton, Config.Platform.iOS);
            WidgetUtil.SetVisibility(this.googlePlayButton, Config.Platform.Android);
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            // The callback is null when the form was spawned without Show.
            if (this.callback != null)
            {
                // Invoked after the base teardown, once per destruction.
                this.callback(this.result);
            }
        }

        public static void Show(Action<SocialApi> callback)
        {
            // If Spawn returns null, the callback is never stored or called.
            MigrateDialogForm form = Widget.Spawn<MigrateDialogForm>();
            if (form != null)
            {
                form.callback = callback;
            }
        }
    }
}
