/*
 * Exposes the text of a bound label, built from the SliderAttachmentTextWidget proto, as a
 * property. If the label is not bound, it returns an empty string and ignores writes.
 */
using System;

using Common;
using Logic;
using UnityEngine;


namespace Gui
{
    public class SliderAttachmentTextWidget : Widget
    {
        [BindWidget("text_label")] private TextWidget _textLabel;

        public SliderAttachmentTextWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
			ApplyProto("SliderAttachmentTextWidget");
        }

        public string Text
        {
            get
            {
                return (_textLabel != null)? _textLabel.Text : String.Empty; 
            }
            set
            {
                if (_textLabel != null)
                {
                    // Assigns only when the value differs, so setting the same text again leaves
                    // the label untouched.
                    if (_textLabel.Text != value)
                        _textLabel.Text = value;
                }
            }
        }
    }
}
