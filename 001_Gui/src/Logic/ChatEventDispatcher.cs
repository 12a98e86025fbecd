/*
 * Declares ChatEventDispatcher, an EventDispatcher subclass that adds no members of its own.
 */
namespace Logic {
    public class ChatEventDispatcher : EventDispatcher {
    }
}
