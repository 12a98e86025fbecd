/*
 * Shows a single modal blocking wait screen while named client requests are pending, with an
 * optional clock animation. The static list _requests holds those requests. show adds one unless
 * its name is already listed and then spawns the form again; hide removes one and brings the form
 * back only if others remain. While a form exists, onTimer runs on the logic timer and drops
 * requests that have timed out, calling their handler or raising one shared error message. The
 * request list, the form instance and the flags are static, shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
    /// <summary>
    /// Форма ожидающая запроса клиента.
    /// </summary>
    public class WaitForm : Form, IFancyForm
    {
        /// <summary>
        /// Shared by all instances; EnableClock changes it and OnUpdateState applies it.
        /// </summary>
        protected static bool _enableClock = true;
        protected static WaitForm _instance = null;
        private static List<WaitData> _requests = new List<WaitData>();
        /// <summary>
        /// Keeps a second timeout error message from stacking on the first; reset when that message
        /// closes or by clearWaiters.
        /// </summary>
        private static bool _hasTimeoutForm = false;

        [BindWidget("clock_image")]
        protected Gui.Animation.AnimableWidget _clockAnim;


        public class WaitData
        {
            public WaitData(string request, double timeout, System.Action handler)
            {
                this.request = request;
                this.timeout = timeout;
                this.handler = handler;
                // The start time is taken from Time.time when the request is first registered.
                startTimer = Time.time;
            }

            public bool checkTimeout(float time)
            {
                // A timeout of zero or less never expires; e.g. started at 10.0 with timeout 5,
                // the request expires once time reaches 15.0.
                if (timeout > 0 && (time - startTimer) >= timeout)
                {
                    return true;
                }
                return false;
            }

            public string request;
            public double timeout;
            public System.Action handler;
            private double startTimer;
        }

        public WaitForm()
        {
            // The Block layer and modal type are set before construction.
            Layer = Gui.Layer.Block;
            FormType = Form.Type.Modal;
        }

        Action<Action> IFancyForm.CreateAppearEffect()
        {
            return callback => Fx_FadeIn(callback);
        }

        Action<Action> IFancyForm.CreateConcealEffect()
        {
            return callback => Fx_FadeOut(callback);
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("WaitForm");
        }

        protected override void _OnDestroying()
        {
            // Unsubscribing here as well covers a form destroyed by anything other than
            // hideWaitScreen.
            Logic.LogicSession.logicTimerEvent -= onTimer;
            _instance = null;

            base._OnDestroying();
        }

        public override void OnUpdateState()
        {
            base.OnUpdateState();
            if (_clockAnim != null)
            {
                _clockAnim.Visible = _enableClock;
                if (_enableClock)
                {
                    _clockAnim.StartAnimation();
                }
                else
                {
                    _clockAnim.StopAnimation();
                }
            }
        }

        public static WaitForm show(string request)
        {
            return show(request, (string)null);
        }

        public static WaitForm show(string request, string text)
        {
            // Forwards with timeout 0, so the request never times out.
            return show(request, 0);
        }

        public static WaitForm show(string request, double timeout)
        {
            return show(request, timeout, (Action)null);
        }

        public static WaitForm show(string request, double timeout, System.Action timeoutHandler)
        {
            // hide last form
            if (_instance != null)
            {
                // Destroyed first so that showWaitScreen below spawns a fresh form.
                hideWaitScreen();
            }
            
            WaitData req = _getWaitData(request);
            // A repeated name keeps its first timeout, handler and start time.
            if (req == null)
            {
                req = new WaitData(request, timeout, timeoutHandler);
                _requests.Add(req);
            }

            // show last form
            showWaitScreen();

            return _instance;
        }

        public static bool hide(string request)
        {
            WaitData req = _getWaitData(request);
            return _hide(req);
        }

        static bool _hide(WaitData reqData)
        {
            // Returns false and changes nothing when no form is shown or the request is unknown.
            if (_instance == null || reqData == null)
            {
                return false;
            }

            // The form is destroyed before the removal and brought back only while requests
            // remain.
            hideWaitScreen();
            if (_requests.Remove(reqData))
            {
                if (_requests.Count > 0)
                {
                    showWaitScreen();
                }

                return true;
            }
            return false;
        }

        private static WaitData _getWaitData(string request)
        {
            foreach (WaitData req in _requests)
            {
                if (req.request == request)
                {
                    return req;
                }
            }
            return null;
        }

        public static string getWaitingRequests()
        {
            string result = string.Empty;
            if (_instance != null)
            {
                // For diagnostics: an IsActive line if a form exists, then one line per pending
                // request.
                result += "IsActive\n";
            }
            foreach (WaitData req in _requests)
            {
                result += string.Format("{0}\n", req.request);
            }
            return result;
        }

        static void hideWaitScreen()
        {
            if (_instance != null)
            {
                _instance.Destroy();
                _instance = null;
                // Without an instance there is nothing to time out, since _hide refuses to act.
                Logic.LogicSession.logicTimerEvent -= onTimer;
            }
        }

        static WaitForm showWaitScreen()
        {
            if (_instance == null)
            {
                _instance = Widget.Spawn<WaitForm>();
                // Subscribed only together with a fresh instance, so the handler is added once per
                // form.
                Logic.LogicSession.logicTimerEvent += onTimer;
            }

            return _instance;
        }

        /// <summary>
        /// Таймер проверяющий таймаут ожидаемых запросов.
        /// </summary>
        private static void onTimer(float deltaTime, float time)
        {
            if (_requests.Count == 0)
            {
                return;
            }

            int i = 0;
            // The index advances only when a request stays; a removed request shifts the next one
            // into slot i.
            while (i < _requests.Count)
            {
                WaitData request = _requests[i];
                // _hide must succeed, so each request is handled at most once.
                if (request.checkTimeout(time) && _hide(request))
                {
                    if (request.handler != null)
                    {
                        request.handler();
                    }
                    else
                    {
                        // The error message is skipped while a disconnect form is up or another
                        // timeout message is open; the log line is written either way.
                        if (!_hasTimeoutForm && DisconnectForm.Find() == null)
                        {
                            _hasTimeoutForm = true;

                            MessageForm form = MessageForm.Error(
                                "ERR_WAIT_TIMOUT", null, delegate(bool isOk)
                                {
                                    _hasTimeoutForm = false;
                                }, "BUTTONTEXTID_CLOSE");
                            // Placed on the System layer rather than the default one.
                            form.Layer = Gui.Layer.System;
                        }
                        global::Log.e("WAIT CMD: Wait timeout. {0} (time = {1} sec,)", request.request, request.timeout);
                    }
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Forgets all requests without touching a visible form.
        /// </summary>
        public static void clearWaiters()
        {
            _hasTimeoutForm = false;
            _requests.Clear();
        }

        public static void EnableClock(bool enable)
        {
            // Only a real change refreshes a live instance, through InvalidateState.
            if (_enableClock != enable)
            {
                _enableClock = enable;
                if (_instance != null)
                {
                    _instance.InvalidateState();
                }
            }
        }
    }
}
