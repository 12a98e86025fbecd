/*
 * A form for replying to a group forum message. It shows the original author, time and text above
 * an edit box. _OnConstructed reads _curData to fill the labels, grow the layout for long text and
 * request the author's look. It therefore relies on Show having set _curData in its spawn
 * callback; the parameterless constructor leaves it null. OK sends a group.bb_c_msg comment when
 * the text is not empty, then closes.
 */
using UnityEngine;
using System;
using Common;
using Logic;
using Logic.ProtocolModels;
using Logic.Group;


namespace Gui
{
    public sealed class ReplyMessageForm : Form, IFancyForm
    {
        #region Widgets

        [BindWidget("editbox_msg")] private EditBoxWidget _editMsg = null;

        [BindWidget("button_close")] private ButtonWidget _btnClose = null;
        [BindWidget("button_ok")] private ButtonWidget _btnOk = null;
        [BindWidget("portrait")] private HeroPortraitWidget _portrait = null;
        [BindWidget("name")] private TextWidget _textName = null;
        [BindWidget("msg")] private TextWidget _textMsg = null;
        [BindWidget("main_anchor")] private AnchorWidget _mainAnchor = null;
        [BindWidget("message_container")] private Widget _messageContainer = null;

        #endregion
        
        /// <summary>
        /// The message being answered. Its mid is sent as the parentId of the reply.
        /// </summary>
        private GroupMessageData _curData = null;
        
        //конструктор!!! много смысла не несет, окно создается в статической функции
        public ReplyMessageForm() : base()
        {
        }


        Action<Action> IFancyForm.CreateAppearEffect()
        {
            Action<Action> effect = (Action callback) =>
            {
                Fx_KickIn(callback);
            };

            return effect;
        }

        Action<Action> IFancyForm.CreateConcealEffect()
        {
            Action<Action> effect = (Action callback) =>
            {
                Fx_KickOut(callback);
            };
            return effect;
        }
        

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/ReplyMessageForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();


            _btnClose.pressed += _btnClose_pressed;
            _btnOk.pressed += _btnOk_pressed;

            // The name is shown without a hero link (useLink false), unlike rows in the message
            // list.
            _textName.Text = _buildNameText(_curData.hid, _curData.n, _curData.tm,false);
            _textMsg.Text = _curData.msg;
            // The text, main anchor and container all grow by the same amount. Example: 120
            // measured against a height of 60 adds 60 to each.
            var size = _textMsg.GetActualSize(_textMsg.Width);
            float dH = size.height - _textMsg.Height;
            if (dH > 0)
            {
                _textMsg.Height += dH;
                _mainAnchor.Height += dH;
                _messageContainer.Height += dH;
            }

            _initPortrait(_curData.hid);
            
        }

        private void _btnClose_pressed(ButtonWidget button)
        {
            Destroy();
        }


        private void _btnOk_pressed(ButtonWidget button)
        {
            string text = _editMsg.EditWidget.Text;
                // Empty text sends nothing, but the form still closes.
                if (!String.IsNullOrEmpty(text))
                {
                    var newBBMessage = new GroupForumCommentRequestProtocolModel();
                    newBBMessage.message = text;
                    newBBMessage.parentId = _curData.mid;
                    GameCore.NetworkClient.SendQuery("group.bb_c_msg", newBBMessage);
                }
        
                Destroy();
    
        }

        public static void Show(GroupMessageData data) 
        {
            // The data is set in the spawn callback because _OnConstructed needs it to fill the
            // form.
            Widget.Spawn<ReplyMessageForm>((ReplyMessageForm form) => { 
                form._curData = data;
            });          
        }
        
        /// <summary>
        /// Example: 5 hours since the post shows relative time, and 30 hours shows a local date. A
        /// post time ahead of the clock clamps the span to 0.
        /// </summary>
        private string _buildNameText(int heroId, string name, long time, bool useLink)
        {
            var t1 = LogicSession.UnixTimeToDateTime(time);
            var t2 = DateTime.UtcNow;
            long timeSpan = (long) ((t2 - t1).TotalMilliseconds);
            if (timeSpan < 0)
                timeSpan = 0;

            var hours = (int) (timeSpan/3600000);
            string text;
            if (hours < 24)
                 text = TextHelper.formatTimeAgo(timeSpan);
            else
            {
                text = TextHelper.formatDate(t1.ToLocalTime());
            }

            text = " (" + text + ")";

            string result = useLink? Strings.BuildHeroLink( name, heroId, 0): FormattedText.getBold( name );
            result += FormattedText.getColored( text, 0x888888 );
            return result;
        }

        private void _initPortrait(int heroId)
        {
            GameData.getLook(heroId, _onLook);
        }
		
        /// <summary>
        /// Always returns true; non-look events are ignored.
        /// </summary>
        private bool _onLook(Logic.Event evt)
		{
            HeroLook look = evt.owner as HeroLook;
            if (look != null)
            {
                _updateLook(look);
            }
			
            return true;
        }

        /// <summary>
        /// Only portrait data is set here; the list row also sets hero data.
        /// </summary>
        private void _updateLook(HeroLook look)
        {
            _portrait.setPortraitData(look);
        }
        
    }
}
