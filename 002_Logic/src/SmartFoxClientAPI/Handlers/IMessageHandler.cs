/*
 * Contract for handling one incoming message object, given its type string.
 */
namespace SmartFoxClientAPI.Handlers
{
    public interface IMessageHandler
    {
        void HandleMessage(object msgObj, string type);
    }
}
