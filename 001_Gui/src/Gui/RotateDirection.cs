/*
 * Rotation choices; None is zero and the default, followed by Clockwise and CounterClockwise.
 */
namespace Gui
{
  public enum RotateDirection
  {
    None,
    Clockwise,
    CounterClockwise
  }
}
