/*
 * A GenericAnimationEvent subtype that adds nothing to its base.
 */
namespace Animations
{
    using Geom2d;
    public class HeroEvent : GenericAnimationEvent
    {
        public HeroEvent(Logic.GameEvent gameEvent, object[] data)
            : base(gameEvent, data)
        {
        }
    }
}
