/*
 * Title label with an info button beside it. After construction, the markup attributes set the
 * label's font, text, colors and alignment, and pressing the button opens a hint form with the
 * hint text id. The widget's width is the label text width plus the button width, and it is
 * recalculated whenever the text id changes.
 */
using UnityEngine;
using Common;
using Graphics;

namespace Gui
{
  [TypeName("info_title")]
  public class InfoTitleWidget : AnchorWidget
  {
    [BindWidget("_title")]
    protected TextWidget _titleText;

    [BindWidget("_info")]
    protected ButtonWidget _btnInfo;

    [BindAttribute("hint")]
    protected string _hintId = string.Empty;

    [BindAttribute("text")]
    protected string _textId = string.Empty;

    [BindAttribute("font")]
    protected string _fontId = string.Empty;

    [BindAttribute("text_color")]
    protected Color _textColor = Color.white;

    [BindAttribute("text_border_color")]
    protected Color _textBorderColor = Color.black;

    [BindAttribute("halign")]
    protected HorzAlign _textHorzAlign = HorzAlign.Invalid;

    [BindAttribute("valign")]
    protected VertAlign _textVertAlign = VertAlign.Invalid;

    public InfoTitleWidget()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InfoTitleWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      _btnInfo.pressed += _ShowInfo;
      _titleText.FontId = _fontId;
      _titleText.TextId = _textId;
      _titleText.TextVertAlign = _textVertAlign;
      _titleText.TextHorzAlign = _textHorzAlign;
      _titleText.TextColor = _textColor;
      _titleText.TextBorderColor = _textBorderColor;
      _resizeWidget();
    }

    protected void _resizeWidget()
    {
      // For example, text measured 180 wide beside a 40-wide button gives a widget width of 220.
      Geom2d.Size textSize = _titleText.GetActualSize(9999);
      Width = textSize.Width + _btnInfo.Width;
    }

    protected virtual void _ShowInfo(ButtonWidget w)
    {
      CommonHintForm form = Form.Spawn<CommonHintForm>();
      form.SetWidthLimit(600);
      form.addText(TextManager.Singleton.ParseAndFormat(_hintId), HorzAlign.Center, Color.black);
      form.SetHintedPos(w.Position);
    }

    public void SetTextID(string id)
    {
      // The field is kept in step with the label, then the widget is resized because the new text
      // may have a different width.
      _textId = id;
      _titleText.TextId = id;
      _resizeWidget();
    }

    public void SetHintID(string id)
    {
      // The id is only stored here; the hint text is resolved from it each time the button is
      // pressed.
      _hintId = id;
    }

    public void SetInfo(string textId, string hintId)
    {
      SetTextID(textId);
      SetHintID(hintId);
    }
  }
}
