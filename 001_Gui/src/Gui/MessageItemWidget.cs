/*
 * A list row for one group forum message, drawn as a root post with reply count and reply button,
 * or as a reply. Init picks the layout, fills the name, time and text, and grows the row for long
 * text. When no portrait is cached, Init requests the author's look; it returns through _onLook
 * and is stored on the shared MessageItemData for reuse. Tapping a message with replies toggles
 * selection and raises selectionChanged. The remove buttons ask for confirmation, send a delete
 * query and update GroupForm's lists locally.
 */
using UnityEngine;
using Common;
using Logic;
using System;
using Logic.Group;
using Logic.ProtocolModels;
using static GameCore;

namespace Gui
{
    public class MessageItemWidget : AnchorWidget
    {
        #region Widgets

        [BindWidget("switch_message")] private SwitchWidget _switchMsg = null;
        [BindWidget("highlight")] private ImageWidget _highlight = null;
        [BindWidget("area")] private TouchAreaWidget _area = null;
        
        [BindWidget("parent_portrait")] private HeroPortraitWidget _parentPortrait = null;
        [BindWidget("parent_name")] private TextWidget _parentName = null;
        [BindWidget("parent_msg")] private TextWidget _parentMsg = null;
        [BindWidget("parent_remove")] private ButtonWidget _parentRemove = null;
        [BindWidget("button_reply")] private ButtonWidget _btnReply = null;
        [BindWidget("label_replies")] private TextWidget _labelReplies = null;

        [BindWidget("child_portrait")] private HeroPortraitWidget _childPortrait = null;
        [BindWidget("child_name")] private TextWidget _childName = null;
        [BindWidget("child_msg")] private TextWidget _childMsg = null;
        [BindWidget("child_remove")] private ButtonWidget _childRemove = null;
        #endregion

        /// <summary>
        /// Raised after a tap toggles selection; cleared on destroy so listeners are released with
        /// the row.
        /// </summary>
        public event Action<MessageItemWidget> selectionChanged;
        /// <summary>
        /// Set by Init to either the parent or the child portrait widget, matching the layout;
        /// destroyed in _OnDestroy.
        /// </summary>
        private HeroPortraitWidget _portraitCurr = null;
        
        private MessageItemData _data;
        private bool _isSelected;


        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto( "Group/MessageItemWidget" );
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _area.tapped += _area_tapped;
            _parentRemove.pressed += _btnRemove_pressed;
            _childRemove.pressed += _btnRemove_pressed;
            _btnReply.pressed += _btnReply_pressed;
        }
        
        public MessageItemData GetData()
        {
            return _data;
        }

        protected override void _OnDestroy()
        {
            selectionChanged = null;
            if (_portraitCurr != null)
            {
               _portraitCurr.Destroy();
               _portraitCurr = null;
            }
            base._OnDestroy();
        }

        private void _updatePortrait(MessageItemData messageItemData)
        {
            // Until a look has arrived there is nothing to draw, so the portrait is left as is.
            if (messageItemData.portraitData == null)
                return;

            if (_portraitCurr != null)
            {
                _portraitCurr.setPortraitData(messageItemData.portraitData);
                _portraitCurr.setHeroData(messageItemData.portraitData);
            }
        }
        
        public void Init(MessageItemData messageItemData)
        {
            _data = messageItemData;
            // Null data is stored and the widget is left unchanged; the tap, remove and reply
            // handlers all check _data for null.
            if (messageItemData == null) return;
         
            bool isRoot = messageItemData.data.isRoot();
            bool isGroupLeader = GroupForm.Get().group().isLeader();
            // The group leader can always delete and reply. Others need messDel or messNew in the
            // policy, and a null policy grants them neither.
            bool canDeleteText = isGroupLeader || messageItemData.policy != null && messageItemData.policy.messDel;
            bool canCreateNew = isGroupLeader || messageItemData.policy != null && messageItemData.policy.messNew;

            if (isRoot)
            {
                _switchMsg.Switch("parent");
                // Only the root layout has a highlight, so selection is shown only on root posts.
                _highlight.Visible = IsSelected();
                _portraitCurr = _parentPortrait;
                _parentName.Text = _buildNameText(messageItemData.data.hid, messageItemData.data.n, messageItemData.data.tm, true);
                _parentMsg.Text = messageItemData.data.msg;
                _resizeMsg(_parentMsg);
                _parentRemove.Visible = canDeleteText;
                _btnReply.Visible = canCreateNew;
                _labelReplies.Text = TextManager.Singleton.ParseAndFormat("GROUP_REPLY_COUNT", messageItemData.data.cm);
            }
            else
            {
                _switchMsg.Switch("child");
                _portraitCurr = _childPortrait;
                _childName.Text = _buildNameText(messageItemData.data.hid, messageItemData.data.n, messageItemData.data.tm, true);
                _childMsg.Text = messageItemData.data.msg;
                _resizeMsg(_childMsg);
                _childRemove.Visible = canDeleteText;
            }

            if (messageItemData.portraitData == null)
            {
                // The look is requested only when none is cached; a row bound again to the same
                // item reuses the stored look.
                _initPortrait(messageItemData.data.hid);
            }
            _updatePortrait(messageItemData);
        }

        private void _resizeMsg(TextWidget textW)
        {
            // The text is measured at its current width. Example: 80 measured against a height of
            // 50 gives dH 30, added to the switch, the text and the row. Rows only grow here,
            // never shrink.
            var size = textW.GetActualSize(textW.Width);
            float dH = size.height - textW.Height;
            if (dH > 0)
            {
                _switchMsg.Height += dH;
                textW.Height += dH;
                Height += dH;
            }
        }
        
        
        private void raiseSelectionChangedEvent()
        {
            // The highlight is refreshed before listeners hear of the change, so they see the new
            // state.
            OnSelect();
            if( selectionChanged != null)
            {
                selectionChanged( this );
            }
        }
        
        public void OnSelect()
        {
            MessageItemData data = _data;
            if (data != null)
            {
                _highlight.Visible = IsSelected();
            }
        }
        

        private void _area_tapped(TouchAreaWidget area)
        {
            var data = _data;
            // Only messages with a non-zero reply count can be selected; a second tap deselects.
            if (data != null && data.data != null && data.data.cm > 0)
            {
                _isSelected = !_isSelected;
                raiseSelectionChangedEvent();
            }
        }


        public void Deselect()
        {
            _isSelected = false;
            OnSelect();
        }
        public bool IsSelected()
        {
            return _isSelected;
        }
        
        private void _btnRemove_pressed(ButtonWidget button)
        {
            MessageForm.Warning("GROUP_REMOVE_QUESTION", null, _handleRemove, "LABEL_DELETE");
        }

        private void _handleRemove(bool result)
        {
            if (result)
            {
                var data = _data;
                if (data != null && data.data != null && data.data.mid != 0)
                {
                    var bbDeleteRequest = new GroupForumDeleteRequestProtocolModel();
                    bbDeleteRequest.messageId = data.data.mid;
                    bbDeleteRequest.parentId = data.data.pid;
                    // The delete is sent and GroupForm is updated without waiting for the reply. A
                    // root removes all its replies; a reply is removed and its parent's count
                    // drops by one.
                    GameCore.NetworkClient.SendQuery("group.bb_d_msg", bbDeleteRequest);
                    var form = GroupForm.Get();
                    if (form != null)
                    {
                        if(data.data.isRoot())
                            form.removeReplies(data.data.mid);
                        else
                        {
                            form.removeReply(data.data.mid); 
                            form.decReplyCount(data.data.pid);
                        }
                    }
                }
            }
        }

        private void _btnReply_pressed(ButtonWidget button)
        {
            MessageItemData itemData = _data;
            if (itemData != null)
            {
                ReplyMessageForm.Show(itemData.data);
            }
        }
        
        private string _buildNameText(int heroId, string name, long time, bool useLink)
        {
            var t1 = Logic.LogicSession.UnixTimeToDateTime(time);
            var t2 = DateTime.UtcNow;
            // Milliseconds since the post. A negative span, from a post time ahead of the local
            // clock, is clamped to 0.
            long timeSpan = (long) ((t2 - t1).TotalMilliseconds);
            if (timeSpan < 0)
                timeSpan = 0;

            var hours = (int) (timeSpan/3600000);
            string text;
            // Example: 30 hours is 108000000 ms, so hours is 30 and a local date is shown; under
            // 24 hours a relative "time ago" text is used.
            if (hours < 24)
                 text = TextHelper.formatTimeAgo(timeSpan);
            else
            {
                text = TextHelper.formatDate(t1.ToLocalTime()); 
            }

            text = " (" + text + ")";

            // The name becomes a hero link when useLink is set, otherwise bold text; the time
            // suffix is appended in colour.
            string result = useLink? Strings.BuildHeroLink( name, heroId, 0): FormattedText.getBold( name );
            result += FormattedText.getColored( text, 0x888888 );
            return result;
        }

        private void _initPortrait(int heroId)
        {
            GameData.getLook(heroId, _onLook);
        }
        

		private bool _onLook(Logic.Event evt)
        {
            HeroLook look = evt.owner as HeroLook;
            if (look != null)
            {
                _updateLook(look);
            }
            // Always returns true; events whose owner is not a HeroLook are ignored.
            return true;
        }
        
        
        private void _updateLook(HeroLook look)
        {
            MessageItemData data = _data;
            if (data != null)
            {
                // A look for a different hero, such as one requested before Init rebound this row,
                // is dropped.
                if (data.data.hid == look.id)
                {
                    data.portraitData = look;
                    _updatePortrait(data);
                }
            }
        }

        public void Select()
        {
            _isSelected = true;
            OnSelect();
        }
    }
}
