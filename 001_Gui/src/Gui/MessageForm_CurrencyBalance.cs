/*
 * Shows a message form with raw (non-localized) message text and an extra currency label, always
 * using the yellow warning header. The Show overloads spawn the form without a hint and fill in
 * the title, message and action. setCurrencyText fills the extra label.
 */
using System;

namespace Gui
{
    public class MessageForm_CurrencyBalance : MessageForm
    {
        [BindWidget("label_currency")]
        private TextWidget _lblCurrency;

        public static MessageForm_CurrencyBalance Show()
        {
            return Show(string.Empty);
        }

        public static MessageForm_CurrencyBalance Show(string messageRawText)
        {
            return Show(messageRawText, string.Empty);
        }

        public static MessageForm_CurrencyBalance Show(string messageRawText, string titleTextId)
        {
            return Show(messageRawText, titleTextId, string.Empty, null);
        }
        
        public static MessageForm_CurrencyBalance Show(string messageRawText, string titleTextId, string actionTextId, Action<bool> handler = null)
        {
            if(string.IsNullOrEmpty(titleTextId))
            {
                // An empty title falls back to the error title id.
                titleTextId = "ERROR_TITLE";
            }

            var widget = Widget.Spawn<MessageForm_CurrencyBalance>();
            widget.setTitleText(titleTextId);
            // This is plain text, not an id, so an empty string leaves the prototype's message
            // untouched.
            widget.setMessagePlainText(messageRawText);
            widget.setAction(handler, actionTextId);
            
            return widget;
        }
        
        public MessageForm_CurrencyBalance setCurrencyText(string textId, params object[] args)
        {
            if (this._lblCurrency != null && !string.IsNullOrEmpty(textId))
            {
                _lblCurrency.TextId = textId;
                _lblCurrency.Format(args);
            }
            
            return this;
        }
    	
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The base coloring runs first, using the default NormalForm type, and is then
            // overwritten here with the yellow scheme.
            if(this._formBackImage != null)
            {
	            _formBackImage.headerColor = FormBackgroundImage.FormHeaderColor.Yellow;
	            this.setTitleColor(UnityEngine.Color.black, Common.Convert.ToColor(0xf8df93));	
            }
        }
        
        protected override void _ConstructHierarchy()
        {
            // The base method is not called, so no hint is parsed and this prototype is always
            // used.
            ApplyProto("MessageForm_CurrencyBalance");
        }
    }
}
