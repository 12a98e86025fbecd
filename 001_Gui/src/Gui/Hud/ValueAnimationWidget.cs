/*
 * Shows a signed, colored amount on a child label and plays an animation on a second child. Both
 * children are bound from the "Hud/ValueAnimationWidget" prototype when the hierarchy is built.
 * The label text and color are set before the animation starts.
 */
using UnityEngine;
using Gui.Animation;

namespace Gui.Hud
{
  /// <summary>
  /// Виджет анимации изменения количества ресурса.
  /// Хоть и AnchorWidget по названию, но обычно добавляется в качестве child'а.
  /// </summary>

  [TypeName("ValueAnimation")]
  public sealed class ValueAnimationWidget : AnchorWidget
  {
    private static readonly Color POSITIVE_COLOR = Color.green;
    private static readonly Color NEGATIVE_COLOR = Color.red;

    public ValueAnimationWidget(): base()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Hud/ValueAnimationWidget");
    }

    [BindWidget("animable")]
    private AnimableWidget _animableWidget;

    [BindWidget("animable_label")]
		private TextWidget _animableLabel;

    public void AnimateChange(int deltaValue)
    {
      AnimateChange(deltaValue, 9);
    }

    /// <summary>
    /// Does nothing if either bound child is missing. A maxLength below 0 or above 9 becomes 9.
    /// Zero counts as a loss and is shown in red with no plus sign; 150 is shown in green as "+"
    /// followed by the formatted 150.
    /// </summary>
    public void AnimateChange(int deltaValue, int maxLength)
    {
      if (_animableWidget == null)
        return;

      if (_animableLabel == null)
        return;

			if (maxLength < 0 || maxLength > 9)
				maxLength = 9;

      if (deltaValue > 0)
      {
        _animableLabel.TextColor = POSITIVE_COLOR;
        _animableLabel.Text = "+" + Logic.GameRender.FormatAsMoney(deltaValue, maxLength);
      }
      else
      {
        _animableLabel.TextColor = NEGATIVE_COLOR;
        _animableLabel.Text = Logic.GameRender.FormatAsMoney(deltaValue, maxLength);
      }

      _animableWidget.StartAnimation();
    }
	}
}
