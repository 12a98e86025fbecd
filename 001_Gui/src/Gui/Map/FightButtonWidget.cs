/*
 * Wraps the map's fight button with an animated icon whose look follows the button state. A glow
 * child is shown or hidden, and the root symbol is switched between the "normal", "normal_pressed"
 * and "animation" labels. _ChangeFigthButtonState is the single place that maps a state to label
 * and glow, and the button's change_state event, Activate and StartFigthButtonAnimation all route
 * through it. A pulse can run a callback when its animation reaches its last frame, and the button
 * then goes back to the selected look.
 */
using System;
using Gui.Animation;
using Animations;
using Graphics;
using Logic;
using Logic.Group;
using Common;
using static GameCore;

namespace Gui.Map
{
    [TypeName("fight_button")]
    public class FightButtonWidget : AnchorWidget
    {
        [BindWidget("fight")]
        private ButtonWidget _fight = null;

        [BindWidget("fight_icon")]
        private AnimationWidget _fightIcon = null;

        [BindWidget("fight_quest")]
        private Widget _fightQuest = null;
        
        /// <summary>
        /// NORMAL hides the glow. The two SELECTED states and PLAY_PULS show it.
        /// </summary>
        private enum FightButtonState
        {
            NORMAL,
            NORMAL_SELECTED_PRESSED,
            NORMAL_SELECTED,
            PLAY_PULS
        }

        public ButtonWidget Fight
        {
            get { return _fight; }
        }

        public Widget FightQuest
        {
            get { return _fightQuest; }
        }

        /// <summary>
        /// Paths to the glow image and the pulse animation symbol inside the icon's animation
        /// object, resolved on every state change.
        /// </summary>
        private SearchPath iconGlow = new SearchPath("image_button_glow", 1);
        private SearchPath iconAnim = new SearchPath("anim", 1);

        protected override void _ConstructHierarchy()
        {
            // Set before base construction so the anchor receives touches from the start.
            WantTouches = true;
            base._ConstructHierarchy();

            ApplyProto("Map/FightButtonWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The icon's view rect is the animation's bounding box grown by 30% of its width and
            // height. For example, a 100×40 box is inflated by 30 and 12, which leaves room for
            // parts that draw outside the resting frame.
            Geom2d.Rect graphicalRect = _fightIcon.AnimObject.GetChildBBoxNoMasks(string.Empty);
            graphicalRect.Inflate(graphicalRect.Width * 0.3f, graphicalRect.Height * 0.3f);
            _fightIcon.ViewRect = graphicalRect;
            _fightIcon.ResetAnimation(null);

            ISymbol sym = _fightIcon.AnimObject.FindChild(SearchPath.Root);
            if (sym != null)
            {
                // The root symbol is started once here. Later state changes only switch its label.
                sym.Play(1, true);
                sym.Play(0, false);
            }
            
            // Starts in the selected (glowing) look, the same as Activate(true).
            _ChangeFigthButtonState(FightButtonState.NORMAL_SELECTED, null);

            _fight.change_state += (widget) =>
            {
                // Pressed shows "normal_pressed". Every other button state falls back to the
                // selected look, not to NORMAL.
                _ChangeFigthButtonState(widget.GetState() == ButtonWidget.State.Pressed ? FightButtonState.NORMAL_SELECTED_PRESSED : FightButtonState.NORMAL_SELECTED, null);
            };
        }

        /// <summary>
        /// Plays the pulse and, when it ends, runs the caller's action first and then restores the
        /// selected look. If the "anim" child is missing, no command is attached and the action
        /// never runs.
        /// </summary>
        public void StartFigthButtonAnimation(Action action)
        {
            _ChangeFigthButtonState(FightButtonState.PLAY_PULS, () =>
                                                                     {
                                                                         action();
                                                                         _ChangeFigthButtonState(
                                                                             FightButtonState.NORMAL_SELECTED, null);
                                                                     });
        }

        /// <summary>
        /// Each case looks up the root and glow symbols again and skips any that are missing, so an
        /// animation lacking a child does not throw.
        /// </summary>
        private void _ChangeFigthButtonState(FightButtonState state, Action action)
        {
            switch (state)
            {
            case FightButtonState.NORMAL :
                    ISymbol sym = _fightIcon.AnimObject.FindChild(SearchPath.Root);
                    if(sym != null)
                        sym.CurLabel = "normal";
                    ISymbol syme = _fightIcon.AnimObject.FindChild(iconGlow);
                    if(syme != null)
                        syme.Visible = false;
                    break;
            case FightButtonState.NORMAL_SELECTED :
                    ISymbol sym1 = _fightIcon.AnimObject.FindChild(SearchPath.Root);
                    if(sym1 != null)
                        sym1.CurLabel = "normal";
                    ISymbol syme1 = _fightIcon.AnimObject.FindChild(iconGlow);
                    if(syme1 != null)
                        syme1.Visible = true;
                    break;
            case FightButtonState.NORMAL_SELECTED_PRESSED :
                    ISymbol sym2 = _fightIcon.AnimObject.FindChild(SearchPath.Root);
                    if(sym2 != null)
                        sym2.CurLabel = "normal_pressed";
                    ISymbol syme2 = _fightIcon.AnimObject.FindChild(iconGlow);
                    if(syme2 != null)
                        syme2.Visible = true;
                    break;
            case FightButtonState.PLAY_PULS :
                    ISymbol sym4 = _fightIcon.AnimObject.FindChild(SearchPath.Root);
                    if(sym4 != null)
                        sym4.CurLabel = "animation";
                    ISymbol syme4 = _fightIcon.AnimObject.FindChild(iconGlow);
                    if(syme4 != null)
                        syme4.Visible = true;
                    ISymbol symanim = _fightIcon.AnimObject.FindChild(iconAnim);
                    if (symanim != null)
                        _fightIcon.AnimObject.AttachCommand(iconAnim, symanim.TotalFrames, new CommandRTDelegate(
                            (s) =>
                                {
                                    if (action != null)
                                        action();
                                    return true;
                                }));
                    break;
            }
        }

        /// <summary>
        /// Turning touches off makes the button ignore input and drop to the unglowing NORMAL look.
        /// Turning them on restores the glowing selected look.
        /// </summary>
        public void Activate(bool active)
        {
            _fight.WantTouches = active;
            _fight.ConsumeTouches = active;
            _ChangeFigthButtonState(active ? FightButtonState.NORMAL_SELECTED : FightButtonState.NORMAL, null);
        }


        public void EnableTaskQuest(bool enable)
        {
            // Shows or hides the quest marker on the button. It is independent of the icon state.
            _fightQuest.Visible = enable;
        }


    }
}
