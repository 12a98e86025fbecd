using Animations;

namespace Gui.Studio.ActionsPanel
{
  /// <summary>
  /// Slot of the studio actions panel: a tap runs its action and a long hold shows its hint. The
  /// panel makes idle slots jump by shifting them with offset, apart from where the row put them.
  /// </summary>
  public abstract class ActionWidget : TouchAreaWidget
  {
    private Geom2d.Vector _offset = Geom2d.Vector.Empty;

    public Geom2d.Vector offset
    {
      get { return _offset; }
      set
      {
        if (_offset != value)
        {
          _offset = value;
          InvalidateView();
        }
      }
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      tapped += w => _HandleTap();
      longHold += w => _HandleLongHold();
    }

    public override void ApplyLocalTransform(ref Matrix2D userTransform)
    {
      base.ApplyLocalTransform(ref userTransform);
      userTransform.AddTranslateRight(_offset.x, _offset.y);
    }

    protected virtual void _HandleTap()
    {
    }

    protected virtual void _HandleLongHold()
    {
    }
  }
}
