using Logic;

namespace Gui.Studio.ActionsPanel
{
  /// <summary>
  /// Action slot aimed at the hero whose studio is open.
  /// </summary>
  public abstract class HeroActionSlotWidget : ActionWidget
  {
    protected HeroData _heroData;

    public virtual void SetHeroData(HeroData heroData)
    {
      _heroData = heroData;
      InvalidateData();
    }

    public HeroData GetHeroData()
    {
      return _heroData;
    }
  }
}
