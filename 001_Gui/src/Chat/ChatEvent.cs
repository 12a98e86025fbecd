/*
 * Chat event that carries an optional payload object alongside its game event.
 */
namespace Chat
{
  using Logic;
  using Logic.ProtocolModels;
  
  public class ChatEvent : Event
  {
    public object data;
    
    public ChatEvent(GameEvent gameEvent) : this(gameEvent, null)
    {
    }
    
    public ChatEvent(GameEvent gameEvent, object data) : base(gameEvent)
    {
      this.data = data;
    }
  }
}
