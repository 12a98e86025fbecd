/*
 * Wraps an edit box for composing chat lines and can prefill it as a private reply ("/p name:") or
 * a public reply ("name, "). GetMsg builds the outgoing line by removing the prefill wherever it
 * appears, then prepending the matching prefix. It writes that line back into the box and returns
 * it. The done event fires whenever the inner edit widget reports done, and its subscribers are
 * dropped on destruction. ClearText and SetText reset the reply state, so later text is returned
 * unchanged.
 */
using UnityEngine;
using System;
using Chat;
using Logic;

namespace Gui
{
    [TypeName("chat_edit")]
    public class ChatEditBoxWidget : AnchorWidget
    {
        public event Action<ChatEditBoxWidget> done;

        [BindWidget("_editbox")]
        EditBoxWidget _editBox;

        /// <summary>
        /// These three fields are always set together by FormPrivateTo/FormPublicTo and reset
        /// together by _clearState.
        /// </summary>
        bool _private = false;
        string _sendTo = "";
        string _extraText = "";

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Chat/ChatEditBoxWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_editBox != null)
                _editBox.EditWidget.done += _OnEditDone;
        }

        void _OnEditDone(EditWidget w)
        {
            _raiseDoneEvent();
        }

        protected override void _OnDestroy()
        {
            // Drops every subscriber so none is called after the widget is gone.
            done = null;
            base._OnDestroy();
        }

        void _raiseDoneEvent()
        {
            if (done != null)
                done(this);
        }

        public void SetHistoryHandler(Action<EditWidget, bool> action)
        {
            // A null action is ignored; each call adds another handler, and nothing here removes
            // them.
            if (null != action)
                _editBox.EditWidget.history += action;
        }

        public void FormPrivateTo(string name)
        {
            // A null or empty name leaves both the reply state and the box text unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                _private = true;
                _sendTo = name;
                _extraText = "/p " + name + ":";
                _editBox.EditWidget.Text = "/p " + name + ":";
                _setFocus();
            }
        }

        public void FormPublicTo(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                _private = false;
                _sendTo = name;
                _extraText = name + ", ";
                _editBox.EditWidget.Text = name + ", ";
                _setFocus();
            }
        }

        void _setFocus()
        {
            var curForm = this.FindAncestorByType<Form>();
            if(null != curForm)
                curForm.SetFocus(_editBox.EditWidget);
        }

        public string GetMsg()
        {
            string msg = _editBox.EditWidget.Text;

            //защита от зафлуживания лишними точками и запятыми при ответе на сообщение
            if (!string.IsNullOrEmpty(_extraText))
            {
                // Replace strips every occurrence, so retyping the prefill adds no copy; with
                // public reply to "Bob", text "Bob, hi" becomes "hi" and then "Bob, hi".
                if (msg.Contains(_extraText))
                    msg = msg.Replace(_extraText, "");
            }

            if (_private && !string.IsNullOrEmpty(_sendTo))
                msg = "/p " + _sendTo + ": " + msg;
            else if (!_private && !string.IsNullOrEmpty(_sendTo))
                msg = _sendTo + ", " + msg;

            // The rebuilt line is written back into the box as well as returned.
            _editBox.EditWidget.Text = msg;

            return msg;
        }

        public void ClearText()
        {
            _clearState();
            _editBox.EditWidget.Text = "";
        }

        void _clearState()
        {
            _private = false;
            _sendTo = "";
            _extraText = "";
        }

        public void SetText(string msg)
        {
            // Clearing the reply state first means GetMsg later returns this text without any
            // prefix.
            _clearState();
            _editBox.EditWidget.Text = msg;
        }
    }
}
