/*
 * Shows a modal ban notice built from the "BanMessage" prototype, picking its text by how many
 * entries were stored beforehand in the static MessageParams.
 */
namespace Gui
{
  public sealed class BanMessage : MessageForm
  {
    public static string[] MessageParams
    {
      get;
      set;
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      FormType = Form.Type.Modal;
      _messageType = MessageType.CustomForm;
    }

    protected override void _ConstructHierarchy()
    {
      ApplyProto("BanMessage");
    }

    public static void Show()
    {
      var widget = Spawn<BanMessage>();

      widget.setTitleText("ERROR_BANNED_TITLE");
      widget.setTitleColor(UnityEngine.Color.white, UnityEngine.Color.black);
      // MessageParams must be non-null before Show is called. Two or more entries select
      // ERROR_BANNED_TEXT; a single entry selects ERROR_BANNED_UNLIMIT_TEXT.
      if(MessageParams.Length > 1)
      {
        widget.setMessageText("ERROR_BANNED_TEXT", MessageParams);
      }
      else
      {
        widget.setMessageText("ERROR_BANNED_UNLIMIT_TEXT", MessageParams);
      }
      widget.setActionText("LABEL_OK");
      widget.DisableClose();
      Audio.SoundManager.PlaySoundCoroutine("message");
    }

    public BanMessage()
    {}
  }
}
