/*
 * Shows concerts as zeppelins on a horizontally scrolling timeline. The finish line sits at
 * SCROLL_START_POS: upcoming concerts are placed to its left and concerts that have started are
 * placed right of SCROLL_START_POS + FINISH_OFFSET, at TIME_SCALE pixels per second. Scroll x is
 * negative (range -SCROLL_LENGTH..0), and each scroll change moves the cloud and roof layers by a
 * fraction of the change to give a parallax effect. The scroll position is kept in a static field
 * when the form is destroyed, so the next instance reopens at the same place. _updateConcerts
 * creates or reuses zeppelins by index, and OnUpdate runs the arrow scrolling, the animated return
 * to the start position, and a delayed ticket purchase prompt.
 */
using System;
using System.Collections.Generic;
using Logic;
using Geom2d;
using Common;

namespace Gui
{

    public sealed class ConcertsForm : MainForm
    {
        /// <summary>
        /// Y bounds used when a new zeppelin would overlap the previous one.
        /// </summary>
        const int ZEPP_TOP_POS = 30;
        const int ZEPP_BOTTOM_POS = 700;
        const int ZEPP_DELTA_POS = 100;
        /// <summary>
        /// X of the finish line inside the timeline; time labels and zeppelins are all positioned
        /// relative to it.
        /// </summary>
        public const float SCROLL_START_POS = 10000;
        public const float SCROLL_LENGTH = 16500;
        public const float FINISH_OFFSET = 600;

        /// <summary>
        /// Pixels per second of real time: one hour is 3600 * 0.22 = 792 px.
        /// </summary>
        const float TIME_SCALE = 0.22f;
        const int TIME_LINE_OFFSET = 400;
        const float CLOUDS_COEF = 0.25f;
        const float ROOF_COEF = 0.75f;
        const float SCROLL_SPEED = 1500.0f;

        [BindWidget("time_line")]
        private Widget _time_line;
        [BindWidget("area")]
        private ScrollView _area;
        private float _scroll_pos = 0;

        /// <summary>
        /// Static so that it outlives the form. _OnDestroy writes it and the next _OnConstructed
        /// restores it; it holds a positive position, the negation of the scroll x.
        /// </summary>
        private static float _scroll_start_pos;

        [BindWidget("button_left")]
        private ButtonWidget _btn_left;
        [BindWidget("button_return")]
        private ButtonWidget _btn_return;
        [BindWidget("button_right")]
        private ButtonWidget _btn_right;

        [BindWidget("cloudTiles")]
        private Widget cloudTiles;
        [BindWidget("roofTiles")]
        private Widget roofTiles;

        [BindWidget("ticketBar")]
        private Gui.Hud.TicketBarWidget ticketBar;

        /// <summary>
        /// Set by the return button; OnUpdate animates the scroll until x reaches -_move_to_pos.
        /// </summary>
        private bool _move_to = false;
        private float _move_to_pos = 0;

        private bool _showTicketBuy = false;
        private float _passedTime = 0;

        /// <summary>
        /// Zeppelins in the order they were created; _updateConcerts matches them to concerts by
        /// index.
        /// </summary>
        private List<ZeppelinWidget> _zepps = new List<ZeppelinWidget>();
        /// <summary>
        /// Starts at -1 so the first updateTickets call always reaches the zeppelins.
        /// </summary>
        private int _tickets = -1;

        public ConcertsForm()
        {
        }
        /// <summary>
        /// Static: only the first form in the process computes its start position; later forms
        /// reuse the saved one.
        /// </summary>
        static bool _isFirst = true;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Concerts/ConcertsForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _btn_return.pressed += _buttonHandler;
            _area.moved += _areaMoved;
            // Labels for upcoming times run leftward from the finish line, 400 px apart. Label i
            // sits at X = 10000 - 400i and reads i >> 1 hours, plus 30 minutes when i is odd: i=3
            // is 1:30 at 8800, and i=24 is 12:00 at 400.
            int deltaTime = -400;
            for(int i = 1; i < 25; i++)
            {
                TimeLineWidget label = _time_line.SpawnChild<TimeLineWidget>();
                label.X = SCROLL_START_POS + i * deltaTime;
                if((i & 1) == 0)
                {
                    TimeSpan new_time = new TimeSpan(i >> 1, 0, 0);
                    label.setTime(new_time);
                }
                else
                {
                    TimeSpan new_time = new TimeSpan(i >> 1, 30, 0);
                    label.setTime(new_time);
                }
            }
            // A zero-time label marks where the started zone begins, FINISH_OFFSET right of the
            // finish_line widget.
            TimeLineWidget time_line = _time_line.SpawnChild<TimeLineWidget>();
            time_line.X = SCROLL_START_POS + FINISH_OFFSET;
            time_line.setTime(new TimeSpan(0, 0, 0));
            _time_line.FindDescendantByName("finish_line").X = SCROLL_START_POS ;
            deltaTime = TIME_LINE_OFFSET;
            float pos = SCROLL_START_POS + FINISH_OFFSET;
            // Labels for concerts already under way run rightward from SCROLL_START_POS +
            // FINISH_OFFSET and are built the same way, up to 9:00 at 10600 + 7200 = 17800. They
            // pass true as the second setTime argument.
            for(int i = 1; i < 19; i++)
            {
                TimeLineWidget label = _time_line.SpawnChild<TimeLineWidget>();
                label.X = pos + i * deltaTime;
                if((i & 1) == 0)
                {
                    TimeSpan new_time = new TimeSpan(i >> 1, 0, 0);
                    label.setTime(new_time, true);
                }
                else
                {
                    TimeSpan new_time = new TimeSpan(i >> 1, 30, 0);
                    label.setTime(new_time, true);
                }
            }
            if(_isFirst)
            {
                _isFirst = false;
                _scroll_start_pos = _getStartPos() ;
            }

            // Scroll positions are negated: to show timeline position P at the left edge, scroll x
            // is -P.
            _area.SetScrollRange(new Geom2d.Vector(-1 * SCROLL_LENGTH, 0));
            _area.SetScrollPos(new Geom2d.Vector(-1 * _scroll_start_pos, 0));
            // A concert request is sent every time the form is constructed.
            Logic.ConcertHandler.sendRequest(0, true);

            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Tournament);
        }

        private float _getStartPos()
        {
            // Puts the start of the started zone at the right edge of the view; with a 1000 px
            // wide area this is 10600 - 1000 = 9600.
            return (SCROLL_START_POS + FINISH_OFFSET) - _area.Width;

        }

        //Смещаем фоновые части неба
        private void OffsetClouds(float offset)
        {
            for (var w = cloudTiles.FirstChild; w != null; w = w.Next)
            {
                var tImage = w.Value as Gui.TiledImage;
                if (tImage != null)
                    tImage.Offset += Geom2d.Vector.Abscissa * offset * CLOUDS_COEF;
            }
        }

        private void OffsetRoofs(float offset)
        {
            for (var w = roofTiles.FirstChild; w != null; w = w.Next)
            {
                var tImage = w.Value as Gui.TiledImage;
                if (tImage != null)
                    tImage.Offset += Geom2d.Vector.Abscissa * offset * ROOF_COEF;
            }
        }

        /// <summary>
        /// Layers move by the change since the last event, not by the absolute position.
        /// _scroll_pos is also read by the return button and by _OnDestroy.
        /// </summary>
        void _areaMoved(Gui.ScrollView area)
        {
            float offset = area.ScrollPos.x - _scroll_pos;
            _scroll_pos = area.ScrollPos.x;

            OffsetClouds(offset);
            OffsetRoofs(offset);
        }

        static public Gui.ConcertsForm Spawn(bool showTicketBuy)
        {
            var f = Gui.Widget.Spawn<Gui.ConcertsForm>();
            f._showTicketBuy = showTicketBuy;

            return f;
        }

        static public ConcertsForm Get()
        {
            return Gui.Form.Query((Form form) => form is Gui.ConcertsForm) as Gui.ConcertsForm;
        }

        protected override void _OnDestroy()
        {
            // The stored value is positive, matching what _getStartPos returns.
            _scroll_start_pos = (-1) * _scroll_pos;
            base._OnDestroy();
        }

        protected override void _updateHero(HeroData hero)
        {
            if (hero != null)
                updateTickets(hero.cts);
        }

        void _buttonHandler(Gui.ButtonWidget button)
        {
            if(button == _btn_return)
            {
                float start_pos = _getStartPos();
                // Since scroll x equals -start_pos when the view is at the start, a sum of 0 means
                // no move is needed.
                if(start_pos + _scroll_pos != 0)
                {
                    _move_to_pos = start_pos ;
                    _move_to = true;
                }
            }
        }

        public static void updateConcerts()
        {
            Gui.ConcertsForm form = Get();
            if (form != null)
                form._updateConcerts();
        }

        /// <summary>
        /// Pushes the count to the zeppelins only when it changes.
        /// </summary>
        public void updateTickets(int count)
        {
            if (_tickets != count)
            {
                _tickets = count;
                foreach (ZeppelinWidget z in _zepps)
                {
                    z.updateTickets(count);
                }
            }
        }
        /// <summary>
        /// Concerts with a null proto are skipped and take no zeppelin index. Zeppelins are reused
        /// by position in the list; init and the Y position are applied only when a zeppelin is
        /// spawned, while X and tickets are refreshed on every call. The zeppelin proto is picked
        /// from the last character of concert.zeppelin.
        /// </summary>
        void _updateConcerts()
        {
            updateTickets(_heroData.cts);
            if (Logic.GameData.concerts == null)
                return;
            int concertCount = _zepps.Count - 1;
            int zeppIndex = 0;
            for (int i = 0; i < Logic.GameData.concerts.Count; i++)
            {
                Logic.ConcertData concert = Logic.GameData.concerts[i];

                if(concert.proto == null )
                    continue;

                DateTime time = LogicSession.UnixTimeToDateTime(concert.stm * 1000d);
                DateTime cTime = global::GameCore.LogicSession.serverTime;
                TimeSpan relTime = time - cTime;
                ZeppelinWidget zepp = null;
                if (zeppIndex > concertCount)
                {
                    zepp = (ZeppelinWidget)_time_line.SpawnChild("Concerts/Zeppelins/ZeppelinWidget" + _getZeppProtoId(concert.zeppelin));
                    _zepps.Add(zepp);
                    zepp.init(concert);
                    // X must be set here, before the overlap check below; it is set again after
                    // the branch for all zeppelins.
                    zepp.X = timeToPos(relTime, time > cTime ? SCROLL_START_POS : SCROLL_START_POS + FINISH_OFFSET) - zepp.Width;
                    int pos = 0;

                    //height

                    if ( zeppIndex >> 1 << 1 == zeppIndex)
                    {
                        //top position
                        pos = UnityEngine.Random.Range(ZEPP_TOP_POS, 130);
                    }
                    else
                    {
                        pos = UnityEngine.Random.Range(600, 700);
                    }

                    // Проверка что ему есть место
                    if (zeppIndex > 0)
                    {
                        Gui.ZeppelinWidget prev_zepp = _zepps[zeppIndex - 1];
                        // On overlap, the new zeppelin goes to whichever edge has more room from
                        // the previous one. With prev Y 650, 650 - 30 = 620 beats 700 - 650 = 50,
                        // so it goes to the top (30).
                        if (zepp.X + zepp.Width > prev_zepp.X)
                        {
                            if (prev_zepp.Y - 30 > 700 - prev_zepp.Y)
                            {
                                pos = ZEPP_TOP_POS;
                            }
                            else
                            {
                                pos = ZEPP_BOTTOM_POS;
                            }
                        }
                    }

                    zepp.Y = pos;
                }
                else
                {
                    zepp = _zepps[zeppIndex];
                }
                zepp.updateTickets(_tickets);
                // Upcoming concerts are measured from the finish line and started ones from the
                // start of the started zone, so the 600 px gap between them is left empty.
                if (time > cTime)
                {
                    zepp.X = timeToPos(relTime, SCROLL_START_POS) - zepp.Width;
                }
                else
                {
                    zepp.X = timeToPos(relTime, SCROLL_START_POS + FINISH_OFFSET) - zepp.Width;
                }
                zeppIndex++;
            }

        }

        public override void OnUpdate(float time)
        {
            base.OnUpdate(time);
            CheckScrollButtonPress();

            if (_move_to)
            {
                Geom2d.Vector pos = _area.ScrollPos;
                // The return animation moves at 15000 px/s. dist is the signed distance to the
                // target because scroll x is negated; once it is under one step, x snaps to
                // -_move_to_pos and the move ends.
                float step = 15000.0f * time;
                float dist = _move_to_pos + pos.x;
                if (Math.Abs(dist) < step)
                {
                    pos = new Geom2d.Vector(-_move_to_pos, 0);
                    _move_to_pos = 0;
                    _move_to = false;
                }
                else
                {
                    pos.Offset(dist > 0 ? -step : step, 0);
                }
                _area.ScrollPos = pos;
            }

            // Opens the ticket purchase prompt once, 0.5 s after the form starts updating.
            if (_showTicketBuy)
            {
                _passedTime += time;
                // This early return skips nothing, because this block is the last step of
                // OnUpdate.
                if (_passedTime < 0.5f)
                    return;
                _passedTime = 0;
                _showTicketBuy = false;
                ticketBar.ShowBuyTicket();
            }
        }

        private void CheckScrollButtonPress()
        {
            // While an arrow button is held, the view scrolls 1500 px/s, rounded per frame from
            // Time.deltaTime. Right makes x more negative, down to the scroll range minimum, and
            // left moves x back toward 0. Right wins if both are pressed.
            if (_btn_right.GetState() == ButtonWidget.State.Pressed)
            {
                float step = UnityEngine.Mathf.Round(SCROLL_SPEED * UnityEngine.Time.deltaTime);
                Vector newPos = _area.ScrollPos;
                newPos.Offset(-step, 0);
                float min = _area.GetScrollRange().x;
                if (newPos.x < min)
                    newPos.x = min;

                _area.ScrollPos = newPos;
            }
            else if (_btn_left.GetState() == ButtonWidget.State.Pressed)
            {
                float step = UnityEngine.Mathf.Round(SCROLL_SPEED * UnityEngine.Time.deltaTime);
                Vector newPos = _area.ScrollPos;
                newPos.Offset(step, 0);
                if (newPos.x > 0)
                    newPos.x = 0;

                _area.ScrollPos = newPos;
            }
        }
        /// <summary>
        /// A positive time lies to the left of zero_point. One hour ahead of 10000 gives 10000 -
        /// 792 = 9208, and the result is truncated to an int.
        /// </summary>
        static public float timeToPos(TimeSpan time, float zero_point)
        {
            float time_in_sec = (float)time.TotalSeconds;
            float pos = time_in_sec * TIME_SCALE;

            return (int)(zero_point - pos);
        }

        /// <summary>
        /// Returns only the last character, so the string must be non-empty; a name ending in "2"
        /// selects the proto "ZeppelinWidget2".
        /// </summary>
        private string _getZeppProtoId(string str)
        {
            return str.Substring(str.Length - 1, 1);
        }

        /// <summary>
        /// Restoring from history reopens the form without the ticket purchase prompt.
        /// </summary>
        protected override History.RestoreAction Store()
        {
            return new History.RestoreAction(() =>
            {
                Spawn(false);
                return true;
            });
        }
    }
}
