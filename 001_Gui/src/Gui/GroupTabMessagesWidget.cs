/*
 * Shows a group's message board: a paged list of root messages, with the replies of a selected one
 * expanded beneath it. Requests go out as group.bb queries, either for a page of roots or for the
 * replies of one parent, and the answers come back through parseMessages, which builds the scroll
 * view and stack on the first non-null list. Root results replace the whole list and reset the
 * scroll; reply results are sorted newest first and spliced in right after their parent. The
 * scroll bar and view are synced both ways: each frame copies the view's position to the bar, and
 * moving the bar moves the view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Logic;
using Logic.Group;
using UnityEngine;
using Logic.ProtocolModels;

namespace Gui
{
    [TypeName("group_messages")]
    public sealed class GroupTabMessagesWidget : Widget, Group.IGroupTab
    {
        [BindWidget("messagearea")]
        Widget _scrollableArea;

        [BindWidget("messagebar")]
        ScrollBarWidget _scrollBarWidget;
        
        [BindWidget("message_empty_label")]
        TextWidget _emptyLabel;

        [BindWidget("button_create")]
        ButtonWidget _btnCreate;

        [BindWidget("messagepages")]
        private PagesWidget _messagePages;

        private GroupPolicy _policy;
        /// <summary>
        /// Root messages per page; it sets both the skip offset of each request and the page count
        /// computed in parseMessages.
        /// </summary>
        private const int PAGE_SIZE = 6;

        /// <summary>
        /// Created by parseMessages and dropped in _OnDestroy; _updateScrollBar and _scrollMoved
        /// skip their work while the view is null.
        /// </summary>
        private ScrollView _scrollView;
        private StackWidget _scrollableStack;

        public GroupTabMessagesWidget()
        {}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/GroupTabMessagesWidget");
        }
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _btnCreate.pressed += _btnCreate_pressed;

            // One page until a root result supplies the real count.
            _messagePages.Resize(1);
            _messagePages.changed += _messagePages_changed;
            _scrollBarWidget.moved += _scrollMoved;
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            _scrollBarWidget.moved -= _scrollMoved;

            if (_scrollView != null)
            {
                _scrollView.Destroy();
                _scrollView = null;
                _scrollableStack = null;
            }
        }

        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
            _updateScrollBar();
        }

        private void _updateScrollBar()
        {
            if (_scrollView != null)
            {
                // Only the vertical position is mirrored, matching the Y-only scrolling enabled in
                // parseMessages.
                _scrollBarWidget.ScrollPos = _scrollView.GetScrollPos().y;
            }
        }

        private void _scrollMoved(ScrollBarWidget sc)
        {
            if (_scrollView != null)
            {
                _scrollView.SetScrollPos(new Geom2d.Vector(0, sc.ScrollPos));
            }
        }

        /// <summary>
        /// Keeps at most one message selected. Selecting a root with a positive reply count cm
        /// requests its replies; selecting an item without data, or deselecting one, removes all
        /// reply rows. Selecting a root with no replies leaves any reply rows already shown in
        /// place.
        /// </summary>
        void _messageStack_selected(MessageItemWidget w)
        {
            if (w.IsSelected())
            {
                foreach (var item in _scrollableStack.ChildList)
                {
                    var other = item as MessageItemWidget;

                    if (other != null && w != other)
                    {
                        other.Deselect();
                    }
                }

                var data = w.GetData();

                if (data != null)
                {
                    if (data.data != null && data.data.isRoot() && data.data.cm > 0)
                    {
                        var request = new GroupForumListRequestProtocolModel();
                        request.parentId = data.data.mid;
                        GameCore.NetworkClient.SendQuery("group.bb", request, true);
                    }

                }
                else
                {
                    _removeReplies();
                }
            }
            else
            {
                _removeReplies();
            }
        }

        private void _btnCreate_pressed(ButtonWidget button)
        {
            CreateMsgForm.Show();
        }

        void _messagePages_changed(PagesWidget pages)
        {
            Log.e("_messagePages_changed");
            int selectedPage = _messagePages.CurrentPage;
            _sendRequest(selectedPage, 0);
        }

        /// <summary>
        /// Applies only while GroupForm has a group: create is enabled for the leader, or for
        /// others when the policy grants messNew. The stored policy is passed into every message
        /// item built afterwards.
        /// </summary>
        public void setPolicy(GroupPolicy policy)
        {
            GroupData group = GroupForm.Get().group();

            if (group != null)
            {
                _policy = policy;
                _btnCreate.SetState(group.isLeader() || (policy != null && policy.messNew) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            }
        }

        public void update(GroupData group)
        {}

        /// <summary>
        /// parentId 0 reloads the root list from page 0; any other id fetches that message's
        /// replies, always with skip 0. The explicit request covers the case where page 0 was
        /// already current before SetPage.
        /// </summary>
        public void getMessages(int parentId)
        {
            if (parentId == 0)
            {
                bool isZeroPage = _messagePages.CurrentPage == 0;
                _messagePages.SetPage(0, true);

                if (isZeroPage)
                {
                    _sendRequest(0, 0);
                }
            }
            else
            {
                _sendRequest(0, parentId);
            }
        }

        /// <summary>
        /// Example: page 2 gives skip 12. The pages widget is moved with false here, unlike the
        /// true passed in getMessages.
        /// </summary>
        private void _sendRequest(int page, int parentId)
        {
            var request = new GroupForumListRequestProtocolModel();
            _messagePages.SetPage(page, false);
            request.skip = page * PAGE_SIZE;
            request.parentId = parentId;
            GameCore.NetworkClient.SendQuery("group.bb", request, true);
        }

        /// <summary>
        /// Matches the bar's range to the view's vertical scroll range. When the position is kept
        /// it is clamped to the new end, so a bar at 300 after the range shrinks to 200 ends at
        /// 200.
        /// </summary>
        private void _initScroll(bool resetPos)
        {
            // Retrieve the scroll range.
            Geom2d.Vector range = _scrollView.GetScrollRange();

            // Cache current scroll position.
            float currentScrollPos = _scrollBarWidget.ScrollPos;

            // Update bar range.
            _scrollBarWidget.SetRange(0, range.y);

            // Restore position or reset it.
            if (resetPos)
            {
                _scrollBarWidget.SetPos(0);
            }
            else
            {
                currentScrollPos = Mathf.Min(currentScrollPos, range.y);
                _scrollBarWidget.SetPos(currentScrollPos);
            }
        }

        public void parseMessages(List<GroupMessageProtocolModel> msgs, int parentId, int total)
        {
            if (msgs != null)
            {
                // The view and stack are created once and reused; each call resizes the view to
                // the area and reattaches the stack.
                if (_scrollView == null)
                {
                    _scrollView = _scrollableArea.SpawnChild<ScrollView>();
                }

                _scrollView.Size = _scrollableArea.Size;

                if (_scrollableStack == null)
                {
                    _scrollableStack = Spawn<StackWidget>();
                }

                _scrollableStack.Axis = StackWidget.StackAxis.Y;
                _scrollableStack.Spacing = 2;
                _scrollableStack.AutoResize = true;

                _scrollView.EnableScrollAxis(false, true);
                _scrollableStack.AttachTo(_scrollView);


                if (parentId == 0)
                {
                    // Page count is total over PAGE_SIZE rounded up: total 13 gives 2, plus 1 for
                    // the remainder, so 3 pages; total 0 gives 0 pages.
                    int count = total/PAGE_SIZE;

                    if (total%PAGE_SIZE != 0)
                    {
                        count++;
                    }

                    List<MessageItemData> items = new List<MessageItemData>();

                    _messagePages.Resize(count);

                    foreach(var msg in msgs)
                    {
                        var data = new GroupMessageData();
                        data.parse(msg);
                        items.Add(new MessageItemData(data, _policy));
                    }

                    // The empty label shows only when this root page has no messages.
                    _emptyLabel.Visible = items.Count == 0;
                    _fillMessages(items);
                    _initScroll(true);
                }
                else
                {
                    // Reply rows already shown, under any parent, are removed first, and the
                    // parent's count cm is set to the number of replies actually received.
                    _removeReplies();
                    _updateReplyCount(parentId, msgs.Count);

                    List<MessageItemData> items = new List<MessageItemData>();

                    // Comparing b to a orders createTime descending, so the newest reply comes
                    // first.
                    msgs.Sort((GroupMessageProtocolModel a, GroupMessageProtocolModel b) =>
                    {
                        return b.createTime.CompareTo(a.createTime);
                    });

                    foreach (var msg in msgs)
                    {
                        var data = new GroupMessageData();
                        data.parse(msg);
                        items.Add(new MessageItemData(data, _policy));
                    }

                    _insertReplies(parentId, items);
                }
            }
        }

        /// <summary>
        /// Finds the row whose mid matches and re-inits it so its displayed count changes; if no
        /// row matches, nothing happens.
        /// </summary>
        private void _updateReplyCount(int parentId, int count)
        {
            var childs = _getChilds<MessageItemWidget>(_scrollableStack);

            int index = childs.FindIndex(item => item.GetData().data.mid == parentId);

            if (index >= 0)
            {
                MessageItemData data = childs[index].GetData();
                data.data.cm = count;
                childs[index].Init(data);
            }
        }

        /// <summary>
        /// Rebuilds the stack order rather than inserting in place: it snapshots the current rows,
        /// detaches them all, puts the new reply widgets right after the parent and reattaches the
        /// whole list. If the parent row is not found, the new widgets are spawned but never
        /// attached. Reply widgets are not subscribed to selectionChanged, unlike rows from
        /// _fillMessages.
        /// </summary>
        private void _insertReplies(int parentId, List<MessageItemData> items)
        {
            var childs = _getChilds<MessageItemWidget>(_scrollableStack);

            // Удаляем все реплаи и все записи
            _scrollableStack.DetachChilds();

            List<MessageItemWidget> newC = new List<MessageItemWidget>();

            foreach(var item in items)
            {
                MessageItemWidget widget = Spawn<MessageItemWidget>();
                widget.Init(item);
                newC.Add(widget);

                // The stack's width only grows, to the widest row seen.
                _scrollableStack.Width = Math.Max(_scrollableStack.Width, widget.Width);
            }

            int index = childs.FindIndex(item => item.GetData().data.mid == parentId);

            if (index >= 0)
            {
                childs[index].Select();
                childs.InsertRange(index+1, newC);
            }

            foreach (var child in childs)
            {
                child.AttachTo(_scrollableStack);
            }
            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
            // false keeps the reader's scroll position, clamped to the new range.
            _initScroll(false);
        }

        /// <summary>
        /// Destroys every non-root row and keeps the roots, then refreshes the layout and clamps
        /// the scroll.
        /// </summary>
        private void _removeReplies()
        {
            var childs = _getChilds<MessageItemWidget>(_scrollableStack);

            for (var i = 0; i < childs.Count; i++)
            {
                var child = childs[i];

                if (child != null)
                {
                    MessageItemData data = child.GetData();

                    if (data != null && !data.data.isRoot())
                    {
                        child.Destroy();
                    }
                }
            }

            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
            _initScroll(false);
        }

        /// <summary>
        /// Replaces all rows with the given root items; each new row reports selection changes to
        /// _messageStack_selected.
        /// </summary>
        private void _fillMessages(List<MessageItemData> items)
        {
            _scrollableStack.DestroyChilds();

            foreach (var item in items)
            {
                MessageItemWidget widget = Spawn<MessageItemWidget>();
                widget.Init(item);
                widget.selectionChanged += _messageStack_selected;
                widget.AttachTo(_scrollableStack);

                _scrollableStack.Width = Math.Max(_scrollableStack.Width, widget.Width);
            }
            
            
            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
        }
        
        #region IGroupTab implementation

        public void OnSwitchIn()
        {
            getMessages(0);
        }

        public void OnSwitchOut()
        {
        }

        #endregion

        /// <summary>
        /// Lowers by one the reply count of the row whose mid matches id and redraws it; nothing
        /// here stops the count going below zero.
        /// </summary>
        public void decCount(int id)
        {
            var childs = _getChilds<MessageItemWidget>(_scrollableStack);

            int index = childs.FindIndex(item => item.GetData().data.mid == id);

            if (index >= 0)
            {
                var data = childs[index].GetData();
                data.data.cm--;
                childs[index].Init(data);
            }
        }

        /// <summary>
        /// Returns a new list of the direct children of type T, walking the linked child list and
        /// skipping other widget types. Callers iterate this copy while they destroy or detach
        /// rows.
        /// </summary>
        List<T> _getChilds<T>(Widget parent) where T : Widget
        {
            List<T> childArray = new List<T>(parent.ChildCount);

            LinkedListNode<Widget> node = parent.FirstChild;

            while (node != null)
            {
                var other = node.Value;

                if (other is T)
                {
                    childArray.Add(other as T);
                }

                node = node.Next;
            }

            return childArray;
        }

        /// <summary>
        /// Destroys only the row whose mid equals id; the parent's reply count is not changed here.
        /// </summary>
        public void removeReply(int id)
        {
            var childs = _getChilds<MessageItemWidget>(_scrollableStack);

            for (var i = 0; i < childs.Count; i++)
            {
                var child = childs[i];
                
                if (child != null)
                {
                    MessageItemData data = child.GetData();

                    if (data != null && data.data.mid == id)
                    {
                        child.Destroy();
                    }
                }
            }

            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
            _initScroll(false);
        }

        /// <summary>
        /// Removes a whole thread, the row with mid id and every row whose pid is id, then reloads
        /// the current root page from the server.
        /// </summary>
        public void removeReplies(int id)
        {
            var childs = _getChilds<MessageItemWidget>(_scrollableStack);

            for (var i = 0; i < childs.Count; i++)
            {
                var child = childs[i];

                if (child != null)
                {
                    MessageItemData data = child.GetData();

                    if (data != null)
                    {
                        if (data.data.pid == id || data.data.mid == id)
                        {
                            child.Destroy();
                        }
                    }
                }
            }

            _scrollableStack.UpdateView(true);
            _scrollView.UpdateView(true);
            _initScroll(false);
            _sendRequest(_messagePages.CurrentPage, 0);
        }
    }
}
