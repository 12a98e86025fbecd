/*
 * Wraps a chat message model with its display state. A new message reports itself once through
 * ShowMessage and then stays "new" for a timeout window measured against server time.
 */
namespace Chat
{
  using Logic;
  using Logic.ProtocolModels;
  
  public class ChatMessage
  {
    /// <summary>
    /// Measured in the same units as LogicSession.serverTimeU.
    /// </summary>
    private const double timeout = 3000;
    
    public ChatMessageDataProtocolModel model;
    
    private bool isNew;
    private double showTime;
    
    private bool _isBattle = false;
    private int _battleId = 0;
    private bool _isNotification = false;
    private bool _isDisconnect = false;
    

    public ChatMessage(ChatMessageDataProtocolModel model) : this (model, true, false)
    {
    }
    
    public ChatMessage(ChatMessageDataProtocolModel model, bool isNew) : this (model, isNew, false)
    {
    }
    
    public ChatMessage(ChatMessageDataProtocolModel model, bool isNew, bool isDisconnect)
    {
      this.model = model;
      this.isNew = isNew;
      this._isDisconnect = isDisconnect;
      this.showTime = 0;
      
      // Battle and notification flags are fixed here from the model; the battle id is 0 when the
      // model has none.
      this._isBattle = model.battleId.HasValue;
      this._isNotification = model.notification != null && model.notification.Value;
      this._battleId = model.battleId.HasValue ? model.battleId.Value : 0;
    }
    
    /// <summary>
    /// Returns true only on the first call for a new message, stamping showTime. Later calls clear
    /// showTime once the timeout has passed; with showTime 10000, that happens when server time
    /// exceeds 13000.
    /// </summary>
    public bool ShowMessage ()
    {
      if (isNew)
      {
        isNew = false;
        showTime = GameCore.LogicSession.serverTimeU;
        return true;
      }
      
      if (showTime > 0.0 && (showTime + timeout) < GameCore.LogicSession.serverTimeU)
      {
        showTime = 0;
      }
      
      return false;
    }
    
    public bool isNewMessage ()
    {
      // True while unshown, or within the timeout after the first ShowMessage.
      return isNew || (showTime > 0.0 && (showTime + timeout) >= GameCore.LogicSession.serverTimeU);
    }
    
    public bool isBattle ()
    {
      return _isBattle;
    }
    
    public bool isNotification ()
    {
      return _isNotification;
    }
    
    public bool isDisconnect()
    {
      return _isDisconnect;
    }
    
    public int getBattleId ()
    {
      return _battleId;
    }
  }
}
