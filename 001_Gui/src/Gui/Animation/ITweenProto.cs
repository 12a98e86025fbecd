/*
 * Tween target kinds, plus a factory that spawns a tween for a widget, looping or not.
 */
using Animations;
using TweenEngine;

namespace Gui.Animation
{
	public enum TweenTarget {
		Invalid = -1,
		Color,
		Scale,
		Shift,
		Rotation
	}
	
	public interface ITweenProto
	{
		IBaseTween SpawnTween(Widget target, bool loop);
	}
}
