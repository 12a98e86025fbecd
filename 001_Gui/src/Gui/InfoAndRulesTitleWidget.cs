/*
 * Info title whose info button opens a hint form that also carries a rules id. The id comes from
 * the "rules" attribute or from SetRulesID. Otherwise the form gets the same hint text, width
 * limit and position as the base title's hint.
 */
using UnityEngine;
using Common;
using Graphics;

namespace Gui
{
  [TypeName("info_and_rules_title")]
  public class InfoAndRulesTitleWidget : InfoTitleWidget
  {
    [BindAttribute("rules")]
    protected string _rulesId = string.Empty;

    public InfoAndRulesTitleWidget() : base()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
    }

    protected override void _ShowInfo(ButtonWidget w)
    {
      HintFormWithRules form = Form.Spawn<HintFormWithRules>();
      form.SetRulesID(_rulesId);
      form.SetWidthLimit(600);
      form.addText(TextManager.Singleton.ParseAndFormat(_hintId), HorzAlign.Center, Color.black);
      form.SetHintedPos(w.Position);
    }

    public void SetRulesID(string id)
    {
      _rulesId = id;
    }
  }
}
