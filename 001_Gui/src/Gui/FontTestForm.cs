/*
 * Debug form that prints a sample sentence in every tahoma font variant that is actually loaded,
 * so they can be compared side by side. show() spawns the form and fills it; _init then sizes the
 * scroll range from the text height. Moving the area shifts the stack and updates the scrollbar,
 * while a flag keeps that update from feeding back into the area.
 */
using System;
using Logic;
using Common;
using static Config;

namespace Gui
{
    public class FontTestForm: Form
	{
		[BindWidget("button_close")] private ButtonWidget _btn_close;
		[BindWidget("area")] private ScrollAreaWidget _area;
		[BindWidget("scrollbar")] private ScrollBarWidget _scrollbar;
		[BindWidget("label_message")] private TextWidget _lbl_message;
		[BindWidget("stack")] private Widget _stack;
		/// <summary>
		/// Last applied area position, used by AreaHandler to move the stack by the difference
		/// only.
		/// </summary>
		private float _scroll_pos;
		/// <summary>
		/// Cleared while AreaHandler moves the scrollbar, so ScrollbarHandler does not push the
		/// same position back to the area.
		/// </summary>
		private bool _allow_scrollbar = true;
        string _txtSample = "съешь ещё этих мягких французских булок, да выпей чаю.";

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("FontTestForm");
        }

        public static void show()
        {
            FontTestForm fontTestForm = Widget.Spawn<FontTestForm>();
            fontTestForm._init();
        }

        private void _init()
        {
            _fillText(); 
			
			_scrollbar.Visible = false;
			var height = _stack.Height;
			
			// The scrollbar appears only when the text is taller than the stack; the scroll length
			// is the content height minus the area height.
			if (_lbl_message.GetActualSize().height > height)
			{
				height = _lbl_message.GetActualSize().height;
				_lbl_message.Height = height;
				
				_scrollbar.Visible = true;
			}
			_scroll_pos = 0f;
			_area.ScrollLength = height-_area.Height;
			_area.SetRange(0, _area.ScrollLength);
			_area.SetPos(0);
			
			_scrollbar.SetRange(0, _area.ScrollLength);
			_scrollbar.SetPos(0);
        }

        private void _fillText()
        {
            string text = "";
            // Sizes 10 to 24 in steps of 2, each regular and bold, each with and without border:
            // 32 candidate names, and any font not found is skipped.
            for (int size = 10; size <= 24; size += 2)
            {
                // насстройки шрифта: 
                for (int weight = 0; weight < 2; weight++) // нормальный или выделенный
                {
                    for (int border = 0; border < 2; border++) // без обводки и с обводкой
                    {
                        // Builds names such as "tahoma_bold_12_border_smooth"; without a border
                        // the border part is simply left out.
                        string font = "tahoma_";
                        font += weight == 0 ? "regular_" : "bold_";
                        font += size.ToString() + "_";
                        font += border == 1 ? "border_" : "";
                        font += "smooth";

                        if (ResourceManager.Singleton.GetFont(font, false) == null)
                            continue;

                        font = "<font=" + font + ">";

                        text += size.ToString() + " " + (weight == 0 ? "regular" : "bold") + " " + (border == 1 ? "border" : "") + ":<br>";
                        text += font + _txtSample + "</font><br=10>";
                        text += font + _txtSample.ToUpper() + "</font><br=10>";
                    }
                }
            }
            _lbl_message.Text = "<color=000000><bcolor=FFFFFF>" +  text;
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _btn_close.pressed += ButtonHandler;
			_area.moved += AreaHandler;
			_scrollbar.moved += ScrollbarHandler;
        }

        private void ButtonHandler(ButtonWidget button)
        {
            if (button == _btn_close)
            {
                this.Destroy();
            }
        }
		
	    private void AreaHandler(ScrollAreaWidget area)
		{
			// Moves the stack by the change in position: going from 0 to 40 moves it up by 40.
			_stack.Y += _scroll_pos-area.ScrollPos;
			_scroll_pos = area.ScrollPos;
			
			_allow_scrollbar = false;
			_scrollbar.SetPos(_area.ScrollPos);
			_allow_scrollbar = true;
		}
		
		private void ScrollbarHandler(ScrollBarWidget widget)
		{
			if (_allow_scrollbar) _area.SetPos(_scrollbar.ScrollPos);
		}
    }
}
