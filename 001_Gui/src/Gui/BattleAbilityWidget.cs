/*
 * Shows an ability's name and icon with an animation and notifies the attached battle unit. The
 * prototype name embeds Hint, and the icon id joins the bound abilities path with the ability's
 * shortName. showAbility starts the animation and then immediately dispatches Start followed by
 * Done to the unit; when setUnit has not supplied a unit, no events are sent.
 */
using UnityEngine;
using Logic;
using Battle;
using Gui.Animation;

namespace Gui
{
  [TypeName("battle_ability")]
  public class BattleAbilityWidget : Widget
  {
    [BindWidget("anim")]
    private AnimableWidget _animWidget;

    [BindWidget("icon")]
    private ImageWidget _iconWidget;

    [BindWidget("label")]
    private TextWidget _labelWidget;

    [BindAttribute("abilities_path")]
    private string _abilitiesPath = string.Empty;

    private BattleUnit _unit;

    public BattleAbilityWidget()
    {}

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("BattleAbility" + Hint + "Widget");
    }

    public void setUnit(BattleUnit unit)
    {
      _unit = unit;
    }

    public void showAbility(AbilityProto data)
    {
      _labelWidget.TextId = data.name;
      _iconWidget.ImageId = _abilitiesPath + "/" + data.shortName;

      _animWidget.StartAnimation();

      onEffectEnd();
      onAction();
    }

    void onAction()
    {
      if(_unit != null)
        _unit.dispatchEvent(new Logic.Event(GameEvent.Done));
    }

    void onEffectEnd()
    {
      if(_unit != null)
        _unit.dispatchEvent(new Logic.Event(GameEvent.Start));
    }
  }
}
