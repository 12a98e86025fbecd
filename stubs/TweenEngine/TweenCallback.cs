// Stand-in for the tween engine library: callback delegate and event type constants.
namespace TweenEngine
{
	public class TweenCallback
	{
		public delegate void OnEvent(int type, IBaseTween source);

		/// <summary>Fired when an iteration starts (after the delay, and again on each repeat).</summary>
		public const int TW_EVENT_START = 2;
		/// <summary>Fired once, when the last iteration ends.</summary>
		public const int COMPLETE = 8;
		public const int TW_EVENT_COMPLETE = COMPLETE;
		/// <summary>Fired after each step that wrote the values.</summary>
		public const int UPDATE = 1024;

		public enum TweenEventTypes
		{
			COMPLETE = TweenCallback.COMPLETE,
			UPDATE = TweenCallback.UPDATE
		}

		public enum EventType
		{
			COMPLETE = TweenCallback.COMPLETE,
			UPDATE = TweenCallback.UPDATE
		}
	}

	public static class TweenCallbackTrigger
	{
		public const int COMPLETE = TweenCallback.COMPLETE;
	}

	public static class eventTypes
	{
		public const int COMPLETE = TweenCallback.COMPLETE;
	}
}
