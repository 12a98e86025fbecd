/*
 * Plays the start-of-battle animation on the arena form and reports when it ends. setNames stores
 * the two names. start passes them to the arena, shows the effect and launches it with
 * onAnimationCompleted as the callback. That callback hides the effect and dispatches
 * BATTLE_START_EFFECT_COMPLETED.
 */
using System;
using Gui;
using Gui.Animation;
using Logic;

namespace Battle
{
    public class StartBattleEffect : EventDispatcher
    {
        BattleArenaForm _arena;
        string _left  = string.Empty;
        string _right = string.Empty;

        public StartBattleEffect(BattleArenaForm arena)
        {
            _arena = arena;
        }

        public void setNames(string left, string right)
        {
            _left  = left;
            _right = right;
        }
        public bool start()
        {
            _arena.setStartEffectNames(_left, _right);
            _arena.showStartEffect(true);
            _arena.startStartEffect(new Action<AnimableWidget>(onAnimationCompleted));
            return true;
        }

        public void onAnimationCompleted(AnimableWidget widget)
        {
            _arena.showStartEffect(false);
            dispatchEvent(new Event(GameEvent.BATTLE_START_EFFECT_COMPLETED));
        }


    }

}
