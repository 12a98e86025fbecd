
/*
 * An action-panel button. A tap plays the mail sound and opens the important-mail form. The
 * long-hold override is empty, so a long hold does nothing. SetCount writes any count, including
 * zero, into the bound label.
 */
using Logic;

namespace Gui.Studio.ActionsPanel
{
  public sealed class ReadMailWidget : ActionWidget
  {
    [BindWidget("count_label")] TextWidget _countLabel;

    #region Constructors
    public ReadMailWidget():base()
    {}
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/ReadMailWidget");
    }

    protected override void _HandleTap()
    {
      Audio.SoundManager.PlaySoundCoroutine("mail_message");
      ImportantMailForm.show();
    }

    protected override void _HandleLongHold()
    {}
    
    public void SetCount(int count)
    {
      _countLabel.Text = count.ToString();
    }
  }
}
