/*
 * Builds modal message dialogs with a header, a message label, an OK (action) button and a close
 * button. A message type picks the header colors, and an option type can pick a dedicated
 * prototype layout. The static Show overloads spawn the form with a "Type.Option" string;
 * _ConstructHierarchy parses it to choose the prototype, and _OnConstructed colors the header and
 * wires the buttons. Success, Warning, Error and the Buy and Wait helpers only fill in defaults,
 * route through Show, and then chain setAction. Button presses and Escape end in
 * _handleAndDestroy, which destroys the form and then calls the collected handlers with the
 * result.
 */
using System;
using UnityEngine;

using Logic;
using Common;


namespace Gui
{
    public class MessageForm : DialogForm
    {
        [BindWidget("form_anchor")]
        protected AnchorWidget _formAnchor;

        [BindWidget("form_back")]
        protected FormBackgroundImage _formBackImage;
        
        [BindWidget("label_title")]
        protected TextWidget _headerLabel;
        
        [BindWidget("label_text")]
        protected TextWidget _messageLabel;
        
        [BindWidget("button_close")]
		protected ButtonWidget _closeButton;
        
        [BindWidget("button_ok")]
        protected ButtonWidget _okButton;

        public enum MessageType
        {
            NormalForm = 0,
            WarningForm,
            ErrorForm,
            CustomForm,
        }

        public enum OptionType
        {
            BuyReals = 0,
            Wait,
            WaitGenetics,
            WaitMusbox,
            GroupWarning,
            SelectStyleWarning,
            Normal
        }

        /// <summary>
        /// Parsed from the hint; it stays NormalForm when the hint does not have two parts.
        /// </summary>
        protected MessageType _messageType;
        /// <summary>
        /// Normal selects the plain MessageForm prototype; any other value picks a dedicated one.
        /// </summary>
        protected OptionType _optionType = OptionType.Normal;

        /// <summary>
        /// DisableClose clears this so that Escape no longer closes the form.
        /// </summary>
        private bool _destroyByTap = true;
        
        /// <summary>
        /// A multicast delegate: setActionHandler appends, so every handler added runs, in the
        /// order it was added.
        /// </summary>
        private Action<bool> _actionHandler;

        public MessageForm()
        {    
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            // Splits at the first dot only, so "WarningForm.BuyReals" gives "WarningForm" and
            // "BuyReals". Empty parts are dropped, so a hint without both parts leaves the
            // defaults.
            string[] arr = Hint.Split(new char[] { '.' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if(arr.Length == 2)
            {
                // The parse ignores case, and Enum.Parse throws for a name that is not in the
                // enum.
                _messageType = (MessageType)Enum.Parse(typeof(MessageType), arr[0], true);
                _optionType = (OptionType)Enum.Parse(typeof(OptionType), arr[1], true);
            }

            if(_optionType != OptionType.Normal)
            {
                // For example, OptionType.Wait loads the "MessageWaitForm" prototype.
                ApplyProto("Message" + _optionType.ToString() + "Form");
            }
            else
            {
                ApplyProto("MessageForm");
            }
        }

        protected override void _Construct()
        {
            base._Construct();
            Layer = Gui.Layer.Message;
        }
		
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if(_formBackImage != null)
            {
                // CustomForm has no case, so its header and title colors stay as the prototype
                // sets them.
                switch(_messageType)
                {
                    case MessageType.NormalForm:
                        _formBackImage.headerColor = FormBackgroundImage.FormHeaderColor.Green;
                        setTitleColor(Color.white, Color.black);
                        break;
                    case MessageType.WarningForm:
                        _formBackImage.headerColor = FormBackgroundImage.FormHeaderColor.Yellow;
                        // A dark title with a light border for the yellow header;
                        // MessageForm_CurrencyBalance applies the same pair.
                        setTitleColor(Color.black, Common.Convert.ToColor(0xf8df93));
                        break;
                    case MessageType.ErrorForm:
                        _formBackImage.headerColor = FormBackgroundImage.FormHeaderColor.Red;
                        setTitleColor(Color.white, Color.black);
                        break;
                }
            }

            if(_closeButton != null)
            {
                // Both buttons share one handler, which tells them apart by comparing the button
                // against _okButton.
                _closeButton.pressed += new Action<ButtonWidget>(_OnButtonEvent);
            }

            if(_okButton != null)
            {
                _okButton.pressed += new Action<ButtonWidget>(_OnButtonEvent);
            }
            
            if (playSound) {
                // Falls back to the "message" sound when soundId is null or empty.
                Audio.SoundManager.PlaySoundCoroutine (!string.IsNullOrEmpty (soundId) ? soundId : "message");
            }
        }
        
        protected override void OnEscape()
        {
            // Escape reports false, as the close button does, unless DisableClose was called.
            if(_destroyByTap)
            {
                _handleAndDestroy(false);
            }
        }
        
        private void _handleAndDestroy(bool res)
        {
            // Destroy is called before the handlers run, so a handler that opens another form,
            // such as onBank, does so after this one is already being destroyed.
            Destroy();
    	    
            if(_actionHandler != null)
            {
                _actionHandler(res);
            }
        }
        
        private void _OnButtonEvent(ButtonWidget button)
        {
            // True only for the OK button; the close button reports false.
            bool res = (button == this._okButton);
            _handleAndDestroy(res);
        }

        public void pressActionButton()
        {
            // Acts as an OK press, so the handlers receive true and the form is destroyed.
            _OnButtonEvent(_okButton);
        }

        public void actionButtonDisable()
        {
            if (_okButton != null)
                _okButton.SetState(ButtonWidget.State.Disabled);
        }

        public MessageForm setTitleText(string textId, params object[] args)
        {
            if(this._headerLabel != null && !string.IsNullOrEmpty(textId))
            {
                _headerLabel.TextId = textId;
                // Format runs after TextId is set, so the args apply to the newly chosen text.
                _headerLabel.Format(args);
            }
            
            return this;
        }
        
        public MessageForm setTitlePlainText(string text)
        {
            if(this._headerLabel != null && !string.IsNullOrEmpty(text))
            {
                _headerLabel.Text = text;
            }
            
            return this;
        }
        
        public MessageForm setTitleColor(Color color, Color borderColor)
        {
            if(this._headerLabel != null)
            {            
                _headerLabel.TextColor = color;
                _headerLabel.TextBorderColor = borderColor;
            }
            
            return this;
        }
        
        public MessageForm setActionColor(Color color, Color borderColor)
        {
            if(this._okButton != null)
            {
                _okButton.TextColor = color;
                _okButton.TextBorderColor = borderColor;
            }
            return this;
        }
        
        public MessageForm setMessageTextParams(params object[] args)
        {
            // A null id keeps the current TextId and only reformats it with the new args.
            return setMessageText(null, args);    
        }
        
        public MessageForm setMessageText(string textId, params object[] args)
        {
            if(this._messageLabel != null)
            {
                if(!string.IsNullOrEmpty(textId))
                {
                    _messageLabel.TextId = textId;
                }
                // Format runs even when textId is empty, reapplying the args to the text that is
                // already set.
                _messageLabel.Format(args);
            }
            
            return this;
        }
        
        public void changeMessageFontSize(int changeFontSize)
        {
            if(this._messageLabel != null && changeFontSize != 0)
            {
                // A zero change is skipped; otherwise the label's current text is rewritten with
                // the font size shifted by the given amount.
                _messageLabel.Text = FormattedText.changeFontSize(_messageLabel.Text, changeFontSize);
            }
        }
        
        public MessageForm setMessagePlainText(string text)
        {
            if(this._messageLabel != null && !string.IsNullOrEmpty(text))
            {
                _messageLabel.Text = text;
            }
            
            return this;
        }
        
        public MessageForm            setActionPlainText(string text)
        {
            if(this._okButton != null && !string.IsNullOrEmpty(text))
            {
                _okButton.Text = text;
            }

            return this;
        }

        public MessageForm setActionTextParams(params object[] args)
        {
            return setActionText(null, args);
        }

        public MessageForm            setActionText(string textId, params object[] args)
        {
            if(this._okButton != null)
            {
                if(!string.IsNullOrEmpty(textId))
                {
                    _okButton.TextId = textId;
                }
                _okButton.Format(args);
            }

            return this;
        }

        public MessageForm            DisableClose()
        {
            if(this._closeButton != null)
            {
                _closeButton.SetState(ButtonWidget.State.Disabled);
            }
            // Besides disabling the close button, this also stops OnEscape from closing the form.
            this._destroyByTap = false;

            return this;
        }

        public MessageForm            setAction(Action<bool> handler, string actionTextId, params object[] actionTextArgs)
        {
            // The handler is appended before the text is set. A null handler adds nothing, and a
            // null actionTextId keeps the button's text while still reformatting it with the args.
            setActionHandler(handler);
            setActionText(actionTextId, actionTextArgs);
            return this;
        }

        public MessageForm            setActionHandler(Action<bool> handler)
        {
            // Appends rather than replaces, so calling this twice runs both handlers.
            _actionHandler += handler;
            return this;
        }
        
        public MessageForm            resizeToText(int margin = 0)
        {
            if(this._messageLabel != null && !string.IsNullOrEmpty(this._messageLabel.Text))
            {
            	Geom2d.Size textSize = this._messageLabel.GetActualSize();
            	// This is the growth needed to fit the text plus the margin above and below. For
            	// example, text 120 high in a label 100 high with margin 5 gives 120 - 100 + 10 =
            	// 30.
            	float delta = textSize.Height - this._messageLabel.Height + margin * 2;
            	// The form only ever grows; when the text already fits, nothing shrinks.
            	if(delta > 0)
	            {
	                this._formAnchor.Height += delta;
	            }
            }        	
            
            return this;
        }
        
        public static MessageForm        Show(MessageType messageType, string titleTextId, string messageTextId, string soundId, OptionType optionType, bool playSound)
        {
            // The string passed to Spawn has the "Type.Option" shape that _ConstructHierarchy
            // expects in Hint, for example "ErrorForm.Normal".
            var widget = Widget.Spawn<MessageForm>(messageType.ToString() + "." + optionType.ToString());
            // A null or empty title id leaves the prototype's title unchanged; the message label
            // is still reformatted.
            widget.setTitleText(titleTextId).setMessageText(messageTextId);

            // _OnConstructed reads these two fields to decide whether to play a sound and which
            // one.
            widget.soundId = soundId;
            widget.playSound = playSound;
            
            return widget;
        }

        public MessageForm            setOkButtonSound(string soundId)
        {
            if(_okButton != null)
            {
                _okButton.sound = soundId;
            }
            return this;
        }
        
        public static MessageForm        Show(string titleTextId, string messageTextId)
        {
            return Show(MessageType.NormalForm, titleTextId, messageTextId, null, OptionType.Normal, false);
        }
        
        public static MessageForm        Show(MessageType messageType)
        {
            return Show(messageType, null, null, null, OptionType.Normal, false);
        }
        
        public static MessageForm        Show(MessageType messageType, string titleTextId, string messageTextId, string soundId, bool playSound)
        {
            return Show(messageType, titleTextId, messageTextId, soundId, OptionType.Normal, playSound);
        }
        
        public static MessageForm        Success()
        {
            return Success(null);
        }
        
        public static MessageForm        Success(string messageTextId)
        {
            return Success(messageTextId, null);
        }
        
        public static MessageForm        Success(string messageTextId, string titleTextId)
        {
            return Success(messageTextId, titleTextId, null, null, null, false);
        }
        
        public static MessageForm        Success(string messageTextId, string titleTextId, Action<bool> handler, string actionTextId, string soundId = null, bool playSound = false)
        {
            if(string.IsNullOrEmpty(titleTextId))
            {
                // An empty title falls back to the success title id.
                titleTextId = "SUCCESS_WND_TITLE";
            }
            return Show(MessageType.NormalForm, titleTextId, messageTextId, soundId, playSound).setAction(handler, actionTextId);
        }

        public static MessageForm        WarningOk(Action<bool> callback, string title, string message, params object[] args)
        {
            var pf = Warning();
            if (pf == null)
                return null;

            // The args go to the message text. The title replaces the default warning title only
            // when it is non-empty, and the callback is appended as a handler.
            pf.setMessageText(message, args)
                .setTitleText(title)
                    .setActionHandler(callback);
            return pf;
        }

        public static MessageForm        Warning()
        {
            return Warning(null);
        }
        
        public static MessageForm        Warning(string messageTextId)
        {
            return Warning(messageTextId, null);
        }

        public static MessageForm        Warning(string messageTextId, string titleTextId)
        {
            return Warning(messageTextId, titleTextId, null, null);
        }
        
        public static MessageForm        Warning(string messageTextId, string titleTextId, Action<bool> handler, string actionTextId = null)
        {
            return Warning(messageTextId, titleTextId, handler, actionTextId, OptionType.Normal, null, false);
        }

        public static MessageForm        Warning(string messageTextId, string titleTextId, Action<bool> handler, string actionTextId, OptionType type, string soundId, bool playSound)
        {
            if(string.IsNullOrEmpty(titleTextId))
            {
                titleTextId = "WARNING_TITLE";
            }
            // The option type flows into the hint, so OptionType.BuyReals here shows the
            // "MessageBuyRealsForm" prototype.
            return Show(MessageType.WarningForm, titleTextId, messageTextId, soundId, type, playSound).setAction(handler, actionTextId);
        }
        
        public static MessageForm        Error()
        {
            return Error(null);
        }
        
        public static MessageForm        Error(string messageTextId)
        {
            return Error(messageTextId, null);
        }

        public static MessageForm        Error(string messageTextId, string titleTextId)
        {
            // Unlike Success and Warning, error forms play their sound by default.
            return Error(messageTextId, titleTextId, null, null, null, true);
        }

        public static MessageForm        Error(string messageTextId, string titleTextId, Action<bool> handler, string actionTextId = null, string soundId = null, bool playSound = true)
        {
            if(string.IsNullOrEmpty(titleTextId))
            {
                titleTextId = "ERROR_TITLE";
            }

            Log.w("MessageForm show error. Text = '{0}', Title = '{1}'", messageTextId ?? string.Empty, titleTextId ?? string.Empty);
            return Show(MessageType.ErrorForm, titleTextId, messageTextId, soundId, playSound).setAction(handler, actionTextId);
        }
        
        public static MessageForm        ErrorByCode(eErrors code)
        {
            return ErrorByCode(code, null);
        }

        public static MessageForm        ErrorByCode(eErrors code, string titleTextId)
        {
            return ErrorByCode(code, titleTextId, false);
        }
        
        public static MessageForm        ErrorByCode(eErrors code, string titleTextId, bool warningHeader)
        {
            if(string.IsNullOrEmpty(titleTextId))
            {
                titleTextId = "ERROR_TITLE";
            }
            
            // The message is the error tag for the code. It is logged in its parsed form and then
            // used as the message text id.
            Log.e("Error: {0}\n{1}", code, TextManager.Singleton.ParseAndFormat(Strings.GetErrorTag(code)));
            Log.w("MessageForm show error by code. Code = '{0}', Title = '{1}'", code.ToString(), titleTextId ?? string.Empty);
            // With warningHeader set, the form gets the warning style and its sound is muted; the
            // error-styled form plays its sound.
            return Show(warningHeader ? MessageType.WarningForm : MessageType.ErrorForm, titleTextId, Strings.GetErrorTag(code), null, !warningHeader);
        }

        public static MessageForm        Register(string textId)
        {
            return Register(textId, null);
        }

        public static MessageForm        Register(string textId, Action<bool> handler)
        {
            // Warning attaches the caller's handler first and onRegister after it, so on OK the
            // caller's handler runs before registration starts.
            var pf = Warning(textId, null, handler, "LOGIN_REGISTER");
            pf.setActionHandler(onRegister);
            return pf;
        }
        
        public static MessageForm        BuyStars(string textId)
        {
            return BuyStars(textId, null);
        }

        public static MessageForm        BuyStars(string textId, Action<bool> handler)
        {
            var pf = Warning(textId, null, handler, "LABEL_BUY_STARS");
            pf.setActionHandler(onExchange);
            return pf;
        }
        
        public static MessageForm        BuyReals(string textId)
        {
            return BuyReals(textId, null);
        }

        public static MessageForm        BuyReals(string textId, Action<bool> handler)
        {
            // Unlike the other Buy helpers, this one uses the dedicated BuyReals layout.
            var pf = Warning(textId, null, handler, "LABEL_BUY_REALS", MessageForm.OptionType.BuyReals, null, false);
            pf.setActionHandler(onBank);
            return pf;
        }

        public static MessageForm        BuyEnergy(string textId)
        {
            return BuyEnergy(textId, null);
        }

        public static MessageForm        BuyEnergy(string textId, Action<bool> handler)
        {
            var pf = Warning(textId, null, handler, "LABEL_BUY_ENERGY");
            pf.setActionHandler(onEnergy);
            return pf;
        }

        public static MessageForm        BuyFights(string textId)
        {
            return BuyFights(textId, null);
        }

        public static MessageForm        BuyFights(string textId, Action<bool> handler)
        {
			MessageForm pf = Warning(textId, null, handler, "LABEL_BUY_FIGHTS");
			pf.setActionHandler(onFights);
			return pf;
        }		

      	public static MessageForm        Wait()
        {
            return Wait(null);
        }

        public static MessageForm        Wait(string textId)
        {
            return Wait(textId, null);
        }

        public static MessageForm        Wait(string textId, Action<bool> handler)
        {
            // The Wait variants use a fixed "LABEL_WAIT" title and their own layout, and set no
            // action text.
            var pf = Warning(textId, "LABEL_WAIT", handler, null, OptionType.Wait, null, false);
            return pf;
        }

        public static MessageForm        WaitGenetics()
        {
            return WaitGenetics(null);
        }

        public static MessageForm        WaitGenetics(string textId)
        {
            return WaitGenetics(textId, null);
        }

        public static MessageForm        WaitGenetics(string textId, Action<bool> handler)
        {
            var pf = Warning(textId, "LABEL_WAIT", handler, null, OptionType.WaitGenetics, null, false);
            return pf;
        }

        public static MessageForm        WaitMusbox()
        {
            return WaitMusbox(null);
        }

        public static MessageForm        WaitMusbox(string textId)
        {
            return WaitMusbox(textId, null);
        }

        public static MessageForm        WaitMusbox(string textId, Action<bool> handler)
        {
            var pf = Warning(textId, "LABEL_WAIT", handler, null, OptionType.WaitMusbox, null, false);
            return pf;
        }

        public static MessageForm        GroupWarning(string textId)
        {
            return GroupWarning(textId, null);
        }

        public static MessageForm        GroupWarning(string textId, Action<bool> handler)
        {
            // GroupWarning and SelectStyleWarning differ from Warning only in the layout chosen
            // through the option type.
            var pf = Warning(textId, null, handler, null, OptionType.GroupWarning, null, false);
            return pf;
        }

        public static MessageForm        SelectStyleWarning(string textId)
        {
            return SelectStyleWarning(textId, null);
        }

        public static MessageForm        SelectStyleWarning(string textId, Action<bool> handler)
        {
            var pf = Warning(textId, null, handler, null, OptionType.SelectStyleWarning, null, false);
            return pf;
        }

        private static void                    onReconnect(bool isOk)
        {
        }

        private static void                    onRegister(bool isOk)
        {
            // Registration starts only for OK and only when GameCore reports that it can register.
            if(isOk && GameCore.CanRegister())
            {
                GameCore.Register(null);
            }
        }

        private static void                    onExchange(bool isOk)
        {
            // onExchange, onBank, onEnergy and onFights each open their form only when OK was
            // pressed.
            if(isOk)
            {
                ExchangeForm.Spawn();
            }
        }
        
        private static void                    onBank(bool isOk)
        {
            if(isOk)
            {
                BankForm.Spawn();
            }
        }

        private static void                    onEnergy(bool isOk)
        {
            if(isOk)
            {
                Widget.Spawn<StaminaShopForm>();
            }
        }        

        private static void                    onFights(bool isOk)
        {
            if(isOk)
            {
                Widget.Spawn<LicenseShopForm>();
            }
        }

        public static MessageForm TestMessageForm(int i)
        {
            // Starts from the generic error form and swaps in a test text for i from 1 to 5; any
            // other value keeps the error tag text.
            MessageForm pf = ErrorByCode(eErrors.UNKNOWN);
            switch (i)
            {
                case 1: pf.setMessageText("MULTIFONT_TEST_1");break;
                case 2: pf.setMessageText("MULTIFONT_TEST_2");break;
                case 3: pf.setMessageText("MULTIFONT_TEST_3");break;
                case 4: pf.setMessageText("MULTIFONT_TEST_4");break;
                case 5: pf.setMessageText("MULTIFONT_TEST_5");break;
            }

            return pf;
        }

        public string		soundId;
        public bool			playSound;
    }
    
}//Gui
