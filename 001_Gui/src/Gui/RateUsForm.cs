/*
 * Rate-us dialog plus the static timer that decides when to show it. StartSession reads the stored
 * flags and, unless rating was already done, counts seconds on the session's one-second tick.
 * Three conditions must hold: the hero has reached the start level, more than RateUsDelay seconds
 * have been counted, and more than RateUsLastSeenLimit seconds have passed since the dialog was
 * last shown. It then waits for a studio, HUD or city shop form to be open with no dialog open,
 * stops the tick and spawns the form. Showing the form records the time; only OK marks rating as
 * done and opens the store.
 */
using UnityEngine;

namespace Gui {
    public class RateUsForm : DialogForm {
        private const string RateUsDone = "RateUsDone";
        private const string RateUsLastSeen = "RateUsLastSeen";
        // Seconds of play before the Rate Us dialog is offered.
        private const int RateUsDelay = 5 * 60;
        // Player shouldn't be prompted at the same session if he's already was at this session.
        private const int RateUsLastSeenLimit = 86400;

        [BindWidget("label_text")]
        private TextWidget _textText;
        [BindWidget("button_close")]
        private ButtonWidget _buttonClose;
        [BindWidget("button_ok")]
        private ButtonWidget _buttonOk;

        /// <summary>
        /// Counts only ticks at or above RATE_US_START_LEVEL; StartSession doesn't reset it.
        /// </summary>
        private static int _rateSeconds;
        private static int _lastSeen;
        
        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("RateUsForm");
        }

        private static bool _rateUsDone = false;

        protected override void _OnConstructed() {
            base._OnConstructed();
            _textText.Format(Logic.GameData.hero.name);
            _buttonClose.pressed += _buttonClose_pressed;
            _buttonOk.pressed += _buttonOk_pressed;
            // Server time in seconds (milliseconds / 1000), the same scale as the check in
            // _oneSecondPassed.
            PlayerPrefs.SetInt(RateUsLastSeen, (int)(GameCore.LogicSession.serverTimeL / 1000));
            PlayerPrefs.Save();
        }

        private void _buttonClose_pressed(ButtonWidget widget) {
            _close(false);
        }

        private void _buttonOk_pressed(ButtonWidget widget) {
            _close(true);
        }

        public static void StartSession() {
            // To check if RateUs is already have.
            _rateUsDone = (PlayerPrefs.GetInt(RateUsDone, 0) == 0) ? false : true;
            // To check if RateUs appeared in current session.
            _lastSeen = PlayerPrefs.GetInt(RateUsLastSeen, 0);
            // if RateUs not shown
            if (!_rateUsDone) {
                // Count seconds, after the delay prompt Rate Us dialog.
                GameCore.LogicSession.oneSecondPassed += _oneSecondPassed;
            }
        }

        public static void StopSession() {
            GameCore.LogicSession.oneSecondPassed -= _oneSecondPassed;
        }

        public static void Spawn() {
            Widget.Spawn<RateUsForm>();
        }

        private static void _oneSecondPassed() {

            if (Logic.GameData.hero.lvl >= Logic.HeroData.RATE_US_START_LEVEL) {
                _rateSeconds++;
                int seen = (int)(GameCore.LogicSession.serverTimeL / 1000);
                // Example: with _lastSeen at 1,000,000 and 301 counted seconds, the check passes
                // at server second 1,086,401.
                if (_rateSeconds > RateUsDelay && seen > _lastSeen + RateUsLastSeenLimit)
                {
                    if (
                        Form.IsAny(
                            form =>
                                form is StudioForm || form is Hud.HudForm || form is CityShopForm))
                    {
                        if (Form.IsAll(form => !(form is DialogForm)))
                        {
                            // Unsubscribed before spawning so later ticks don't open a second
                            // dialog.
                            StopSession();
                            Spawn();
                        }
                    }
                }
                
            }
        }

        private void _close(bool isOk)
        {
            Destroy();
            // Closing without OK leaves RateUsDone unset, so a later session can offer the dialog
            // again.
            if (isOk)
            {
                PlayerPrefs.SetInt(RateUsDone, 1);
                PlayerPrefs.Save();
                Application.OpenURL(GameCore.StoreURL);
            }
        }
    }
}
