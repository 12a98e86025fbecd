/*
 * Holds two GUI pieces: a modal, multi-page rules dialog and a scrolling text widget.
 * RulesFormBase picks its proto from the Hint string and pages through a SwitchWidget whose pages
 * are named "content_0", "content_1" and so on. Its prev/next buttons disable at the ends, and it
 * fills an optional rules text with a fixed server-time window converted to local time.
 * RunTextWidget keeps its current text plus a snapshot of the previous one and draws both side by
 * side. It slides them one widget width each period, swapping in queued text at period boundaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using Graphics;
using static GameCore;

namespace Gui
{
    public class RulesFormBase : DialogForm
    {
        [BindWidget("button_next")]
        protected ButtonWidget _nextBtn;
        [BindWidget("button_prev")]
        protected ButtonWidget _prevBtn;
        [BindWidget("pages_switch")]
        protected SwitchWidget _content;
        [BindWidget("text_rules_3")]
        protected TextWidget _text_rules;

        /// <summary>
        /// The page count defaults to 2 and can come from the proto's "content_pages" attribute or
        /// from a subclass.
        /// </summary>
        [BindAttribute("content_pages")]
        private int _numContentPages = 2;

        protected void _setContentPagesCount(int num)
        {   _numContentPages = num;
        }

        protected int _getContentPagesCount()
        {   return _numContentPages;  
        }

        private int _currentContentPage = 0;

        public RulesFormBase()
        {   FormType = Form.Type.Modal;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            // An unrecognised Hint applies no proto, so the bound widgets stay unset.
            switch (Hint)
            {
                case "Map":
                    ApplyProto("Rules/MapRulesForm");
                    break;

                case "War":
                    ApplyProto("Rules/WarRulesForm");
                    break;

                case "War2":
                    ApplyProto("Rules/AnotherWarRulesForm");
                    break;

                case "Club":
                    ApplyProto("Rules/ClubRulesForm");
                    break;

                case "M3":
                    ApplyProto("Rules/Match3RulesForm");
                    break;

                case "Members":
                    ApplyProto("Rules/MembersRulesForm");
                    break;

                case "Tote":
                    ApplyProto("Rules/ToteRulesForm");
                    break;
            }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            
            if (_prevBtn != null)
            {   _prevBtn.pressed += (ButtonWidget w) => 
                { 
                    _ShowPrevPage();   
                };
            }
            if (_nextBtn != null)
            {   _nextBtn.pressed += (ButtonWidget w) => 
                {
                    _ShowNextPage(); 
                };
            }

            // _UpdateButtons uses both buttons, so it only runs when the proto supplied both.
            if (_nextBtn != null && _prevBtn != null)
            {   _UpdateButtons();
            }

             if(_text_rules != null)
             {
                 TimeSpan diffServTime = GameCore.LogicSession.serverTime.Subtract(DateTime.Now);
                 // diffServTime is server time minus local time. Each window bound is a
                 // server-time hour shifted by that difference, reduced modulo one day and then
                 // raised by a day, because C# % keeps the sign of the dividend. Example: with the
                 // server 3 h ahead, start is -3 h % 24 h + 24 h = 21 h, giving "21:00". End is 5
                 // h + 24 h = 29 h, whose Hours is 5, giving "5:00".
                 TimeSpan startTime = new TimeSpan(new TimeSpan(0, 0, 0).Subtract(diffServTime).Ticks % TimeSpan.TicksPerDay + TimeSpan.TicksPerDay);
                 TimeSpan endTime = new TimeSpan(new TimeSpan(8, 0, 0).Subtract(diffServTime).Ticks % TimeSpan.TicksPerDay + TimeSpan.TicksPerDay);
                 string startStr = string.Format("{0}:{1:00}", startTime.Hours, startTime.Minutes);
                 string endStr = string.Format("{0}:{1:00}", endTime.Hours, endTime.Minutes);
                 _text_rules.Format(startStr, endStr);
             }
        }
        
        private void _ShowPrevPage()
        {
            // Example with 3 pages: prev on page 0 does nothing, while next moves from 0 to 1 to 2
            // and then stops. The buttons are refreshed either way.
            if (_currentContentPage > 0)
            {
                --_currentContentPage;
                _content.Switch("content_" + _currentContentPage);
            }

            _UpdateButtons();
        }

        private void _ShowNextPage()
        {
            if (_currentContentPage < _getContentPagesCount() - 1)
            {
                ++_currentContentPage;
                _content.Switch("content_" + _currentContentPage);
            }

            _UpdateButtons();
        }

        private void _UpdateButtons()
        {
            // Both buttons are re-enabled first, then the end checks disable them; a single page
            // disables both.
            _prevBtn.SetState(ButtonWidget.State.Normal);
            _nextBtn.SetState(ButtonWidget.State.Normal);

            if (_currentContentPage == 0)
            {
                _prevBtn.SetState(ButtonWidget.State.Disabled);
            }

            if (_currentContentPage == _getContentPagesCount() - 1)
            {   _nextBtn.SetState(ButtonWidget.State.Disabled);
            }
        }

        /// <summary>
        /// The names match the Hint strings handled in _ConstructHierarchy.
        /// </summary>
        public enum RulesFormType
        {
            Map,
            War,
            War2,
            Club,
            M3,
            Members,
            Tote
        }
    }

    [TypeName("run_text")]
    public sealed class RunTextWidget : TextWidget, IStaticGeometrySource, IDynamicGeometrySource
    {
        /// <summary>
        /// Seconds into the current period; wraps every velocity seconds.
        /// </summary>
        float time = 0;

        /// <summary>
        /// Snapshot of the text being replaced, drawn to the left of the current text while a
        /// change is in progress.
        /// </summary>
        FormattedText oldText = null;
        bool startChangeText = false;
        string newText = null;
        string nextText = null;

        /// <summary>
        /// Length of one scroll period in seconds.
        /// </summary>
        [BindAttribute("velocity")]
        float velocity = 5.0f;
        
        /// <summary>
        /// Fraction of the widget width by which content is shifted right: 1 at the start of a
        /// period, falling towards 0 at its end.
        /// </summary>
        float displacementFactor = 1.0f;

        public RunTextWidget()
        {
        }

        #region IStaticGeometrySource implementation

        void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer buffer, Animations.Matrix2D transform)
        {
            List<ImageRect> seq = new List<ImageRect>();
            Geom2d.Rect rect = LocalRect;
            mText.PushToSequence(seq, rect);
            // The second copy sits one width to the left. Without a snapshot it repeats the
            // current text, so the scroll loops.
            rect.Offset(-LocalRect.Width, 0);
            if (oldText != null)
            {
                oldText.PushToSequence(seq, rect);
            }
            else
            {
                mText.PushToSequence(seq, rect);
            }
            buffer.Add(seq, Geom2d.Vector.Zero, true);
        }

        #endregion

        #region IDynamicGeometrySource implementation

        void IDynamicGeometrySource.UpdateGeometry(IDynamicGeometryBuffer buffer, Animations.Matrix2D transform)
        {
            Geom2d.Rect clipRect = transform.ApplyTo(LocalRect);
            if (displacementFactor > 0f)
            {
                // For width W and factor f, the current text lies at [fW, W+fW] and the left copy
                // at [fW-W, fW]. At f = 1 the left copy fills the view, and at f = 0 the current
                // text does; clipping to the widget rect hides the rest.
                transform = transform.Mult(Animations.Matrix2D.Translate(displacementFactor * LocalRect.Width, 0));
            }
            buffer.SetTransform(transform);
            buffer.SetClipRect(clipRect);
        }

        #endregion

        public void ChangeText(string text)
        {
            // Text equal to what is shown is ignored. The first change waits in newText, and any
            // later one replaces nextText.
            if (!text.Equals(Text))
            {
                if (newText == null)
                {
                    newText = text;
                }
                else
                {
                    nextText = text;
                }
            }
        }

        public void UpdateText(string text)
        {
            // Updates go to the most recently queued text. With nothing queued, the shown text
            // changes directly, and a pending newText that is already on display is also written
            // to Text.
            if (nextText != null)
            {
                nextText = text;
            }
            else if (newText != null)
            {
                newText = text;
                if (startChangeText)
                {
                    Text = text;
               }
            } else {
                Text = text;
            }
        }

        protected override void _OnDestroy()
        {
            if (oldText != null)
            {
                oldText.ClearParagraphs();
            }
            base._OnDestroy();
        }

        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
            // Nothing advances while there is no text and nothing is queued or being replaced.
            if (!string.IsNullOrEmpty(Text) || newText != null || nextText != null|| oldText != null)
            {
                // Time advances by Unity's frame delta, and the loop removes whole periods. With
                // velocity 5, an accumulated 11 leaves 1 and marks a period boundary.
                time += UnityEngine.Time.deltaTime;
                bool changeText = false;
                while (time > velocity)
                {
                    time -= velocity;
                    changeText = true;
                }
                // An empty widget with no snapshot takes queued text immediately instead of
                // waiting for a period to end.
                if (changeText || (string.IsNullOrEmpty(Text) && oldText == null) )
                {
                    if (newText != null)
                    {
                        // Second step of a change: one period after the swap, the snapshot is
                        // dropped, the view is rebuilt without it, and nextText moves up to
                        // newText.
                        if (startChangeText)
                        {
                            oldText.Clear();
                            oldText = null;
                            InvalidateView();
                            startChangeText = false;
                            newText = nextText;
                            nextText = null;
                        }
                        else
                        {
                            // First step: the shown text is snapshotted into oldText and replaced
                            // by newText, so the following period slides the old text out and the
                            // new one in.
                            oldText = new FormattedText();
                            oldText.Clone(mText);
                            Text = newText;
                            startChangeText = true;
                        }

                    }
                } 
                // After the loop, time is at most velocity, so the factor ranges from 1 down to 0;
                // time 1 of 5 gives 0.8.
                displacementFactor = 1f - Mathf.Clamp01(time / velocity);
            }
        }
    }
}
