
/*
 * An action-panel button. A tap plays a click and opens the training form; a long hold shows a
 * hint at the widget, limited to 600 wide, with the training header text.
 */
using Logic;

namespace Gui.Studio.ActionsPanel
{
  [TypeName("LevelUp")]
  public sealed class LevelUpWidget : ActionWidget
  {
    #region Constructors
    public LevelUpWidget()
      : base()
    {
    }
    #endregion

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Studio/LevelUpWidget");
    }

    protected override void _HandleTap()
    {
      Audio.SoundManager.PlayRandomClickSound();
      TrainingForm.Spawn();
    }

    protected override void _HandleLongHold()
    {
      var form = Spawn<CommonHintForm>();
      form.SetHintedPos(ScreenPos);
      form.SetWidthLimit(600);
      // The text is added empty and its TextId is then set, so the shown string comes from that
      // id.
      form.addText(string.Empty, Graphics.HorzAlign.Left, UnityEngine.Color.black).TextId = "HDR_HINT_TRAINING";
    }
  }
}
