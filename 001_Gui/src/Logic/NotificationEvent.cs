/*
 * A screen event that also carries a notification type string, built from a game event with an
 * optional value that defaults to null.
 */
using Logic.ProtocolModels;
using UnityEngine;

namespace Logic
{
    public class NotificationEvent : ScreenEvent
    {
        public string notificationType;
        public NotificationEvent(GameEvent gameEvent, string type)
            : this(gameEvent, type, null)
        { }
        public NotificationEvent(GameEvent gameEvent, string type, object value)
            : base(gameEvent, value)
        {
            notificationType = type;
        }
    }
}
