/*
 * Shows a scrollable list of social-network friends with checkboxes and sends invites to the
 * checked ones. SetSn stores the API and asks it for friends. Its callback drops friends already
 * recorded as invited and passes the rest to _init, which spawns one slot per friend, stacks the
 * slots in a vertical scroll view and syncs the scroll bar. Checkbox presses move _checkedCount,
 * which, together with today's invite count, enables or disables the invite button. Pressing
 * invite sends the checked ids through AppRequest, reports the confirmed ids to the server and
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.ProtocolModels;
using static GameCore;
using Logic;
using static Logic.EventDispatcher;
using Gui;
using Common;

namespace Gui
{
  public class AddInvitesForm : DialogForm
  {
    /// <summary>
    /// Host for the ScrollView built in _createMembersPanel; the view takes this widget's size.
    /// </summary>
    [BindWidget("scrollable_area")]
    private Widget _scrollableArea;

    [BindWidget("slots_scroll")]
    private ScrollBarWidget _scrollBarWidget;

    [BindWidget("check_all")]
    private CheckBoxWidget _checkAll;
    [BindWidget("button_invite")]
    private ButtonWidget _btnInvite;

    /// <summary>
    /// Created by _createMembersPanel and destroyed by Clear, so it is null before the friend list
    /// arrives; the scroll handlers check for that.
    /// </summary>
    private ScrollView _scrollView;
    /// <summary>
    /// Set by SetSn; the invite handler checks it for null and login before sending.
    /// </summary>
    private SocialApi _snApi;
    /// <summary>
    /// Running count of checked slots: each checkbox press moves it by one, and check-all sets it
    /// to all or none. _updateInviteButton compares it with the daily limit.
    /// </summary>
    private int _checkedCount;
    /// <summary>
    /// Friends passed to _init; _makePlayerSnIdList searches it to map ids returned by the network
    /// back to player ids.
    /// </summary>
    private List<SocialFriendData> _data = new List<SocialFriendData>();
    /// <summary>
    /// One slot per entry of _data, in the same order.
    /// </summary>
    private List<AddInvitesFriendSlotWidget> _slots = new List<AddInvitesFriendSlotWidget>();



    public AddInvitesForm()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InviteFriends/AddInvitesForm");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      _scrollBarWidget.moved += _scrollMoved;
      _checkAll.pressed += _OnCheckAll;
      _btnInvite.pressed += _OnBtnInvite;

     }

    protected override void _OnDestroy()
    {
      Clear();
      base._OnDestroy();
     }

    /// <summary>
    /// Calling this again does nothing because the field is nulled after Destroy.
    /// </summary>
    private void Clear()
    {
      if (_scrollView != null)
      {
        _scrollView.Destroy();
        _scrollView = null;
      }
    }

    private void _OnBtnInvite(ButtonWidget w)
    {
      List<string> sendList = _prepareDataForSocial();
      // Nothing is sent unless at least one slot is checked and the API is logged in.
      if (sendList.Count > 0 && _snApi != null && _snApi.isLogin)
      {
       
          string title = TextManager.Singleton.ParseAndFormat("SOCIAL_INVITE_TITLE");
          string body = TextManager.Singleton.ParseAndFormat("SOCIAL_INVITE_MESSAGE_LONG");
          // Exact type comparison, so only a TwitterSocialApi instance itself gets the short
          // message, not a subclass.
          if (_snApi.GetType() == typeof(TwitterSocialApi))
          {
            body = TextManager.Singleton.ParseAndFormat("SOCIAL_INVITE_MESSAGE_SHORT");
          }
          // The callback gets the ids the network reports as invited. The form closes only when at
          // least one of them maps back to a known friend; otherwise it stays open.
          _snApi.AppRequest(sendList, title, body, string.Empty, string.Empty, new Action<List<string>>(delegate(List<string> list)
          {
            var snIdList = _makePlayerSnIdList(list);
            if (snIdList != null && snIdList.Count > 0)
            {
              InviteFriendsRequestProtocolModel model = new InviteFriendsRequestProtocolModel();
              model.data = new List<InviteFriendsListProtocolModel>();
              var inviteModel = new InviteFriendsListProtocolModel();
              inviteModel.snName = GameData.invitesData.configData.GetSnId(_snApi.GetSuffix()); 
              inviteModel.list = snIdList;
              model.data.Add(inviteModel);
              NetworkClient.SendQuery("get.sn_tif", model, true, 10);

              Destroy();
            }
          }
            ));
        }
    }

    /// <summary>
    /// For each returned id, finds the first friend whose PlayerSnID2 matches and collects that
    /// friend's PlayerSnID. Unmatched ids are skipped, a null list gives an empty result, and
    /// repeated ids give repeated entries.
    /// </summary>
    private List<string> _makePlayerSnIdList(List<string> list)
    {
      List<string> returnList = new List<string>();
      if (list != null)
      {
        for (int i = 0; i < list.Count; i++)
        {
          var data = _data.Find((d) => { return d.PlayerSnID2 == (list[i]); });
          if (data != null)
          {
            returnList.Add(data.PlayerSnID);
          }
        }
      }
      return returnList;
    }

    /// <summary>
    /// Collects the PlayerSnID2 of checked slots, skipping null data and duplicates; checked slots
    /// with ids a, b, a give [a, b].
    /// </summary>
    private List<string> _prepareDataForSocial()
    {
      List<string> list = new List<string>();
      for (int i = 0; i < _slots.Count; i++)
      {
        if (_slots[i].IsChecked())
        {
          var data = _slots[i].GetSocialData();
          if (data != null && !list.Contains(data.PlayerSnID2))
          {
            list.Add(data.PlayerSnID2);
          }
        }
      }
      return list;
    }

    private void _OnCheckAll(CheckBoxWidget w)
    {

      if (_slots != null)
      {
        for (int i = 0; i < _slots.Count; i++)
        {
          _slots[i].Select(w.GetStatus() == CheckBoxWidget.Status.Checked);
        }

      }
      // The count is set directly to all slots or zero instead of being added up from individual
      // presses.
      _checkedCount = w.GetStatus() == CheckBoxWidget.Status.Checked ? _slots.Count : 0;
      _updateInviteButton();
    }

    /// <summary>
    /// Clear runs first so a rebuild does not leave a second scroll view. Only vertical scrolling
    /// is enabled, and AutoResize lets the stack grow with its slots.
    /// </summary>
    private StackWidget _createMembersPanel()
    {
      Clear();

      _scrollView = _scrollableArea.SpawnChild<ScrollView>();
      _scrollView.Size = _scrollableArea.Size;

      StackWidget stack = Spawn<StackWidget>();
      stack.Axis = StackWidget.StackAxis.Y;
      stack.AutoResize = true;

      _scrollView.EnableScrollAxis(false, true);
      stack.AttachTo(_scrollView);

      return stack;
    }

    private void _fillMembersSlots(StackWidget stack)
    {
      if (_slots.Count > 0)
      {
        // One discrete scroll step equals the first slot's height, so rows are expected to share a
        // height.
        _scrollView.ScrollDiscreteStep = _slots[0].Height;
      }

      foreach (var slot in _slots)
      {
        slot.AttachTo(stack);
        stack.Width = Math.Max(stack.Width, slot.Width);
      }

      // Views are updated after attaching so the scroll range is current when _initScroll reads
      // it.
      stack.UpdateView(true);
      _scrollView.UpdateView(true);
    }

    /// <summary>
    /// Must run after _fillMembersSlots, because it reads the scroll range computed there.
    /// </summary>
    private void _initScroll()
    {
      var vec = _scrollView.GetScrollRange();
      if (_scrollBarWidget != null)
      {
        _scrollBarWidget.SetRange(0.0f, vec.y);
        _scrollBarWidget.SetPos(0.0f);
      }
    }

    /// <summary>
    /// A null list leaves no slots, and check-all is then disabled. The steps run in order: slots,
    /// then panel, then scroll bar, then buttons.
    /// </summary>
    private void _init(List<SocialFriendData> data)
    {
      UpdateView(true);

      if (data != null)
      {
        _data = data;
        for (int i = 0; i < data.Count; i++)
        {
          var slot = Spawn<AddInvitesFriendSlotWidget>();
          _slots.Add(slot);
          _initSlotData(slot, data[i]);
        }
      }

      _fillMembersSlots(_createMembersPanel());
      _initScroll();
      _updateInviteButton();
      _checkAll.SetState((_slots.Count > 0) ? CheckBoxWidget.State.Normal : CheckBoxWidget.State.Disabled);
    }

    private void _initSlotData(AddInvitesFriendSlotWidget slot, SocialFriendData socialFriendData)
    {
      slot.SetSocialData(socialFriendData);
      slot.AddCheckBoxSubscriber(_OnChecked);
    }

    private void _OnChecked(CheckBoxWidget w)
    {
      // Adds one when the pressed box is now checked and subtracts one otherwise.
      _checkedCount += w.GetStatus() == CheckBoxWidget.Status.Checked ? 1 : -1;
      _updateInviteButton();
    }

    private void _updateInviteButton()
    {
      // Enabled only if something is checked and today's invites plus the checked ones stay within
      // the limit. With a limit of 10 and 7 sent today, up to 3 checked keeps it enabled, and 4
      // disables it.
      bool buttonEnabled = _checkedCount > 0 && !(GameData.invitesData.lastTimeData.InvitesCountOnSameDay + _checkedCount > GameData.invitesData.configData.MaxCountInvitedFriendsPerDay);
      _btnInvite.SetState(buttonEnabled ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
    }

    public override void OnUpdate(float delta)
    {
      base.OnUpdate(delta);
      // Runs every frame, copying the view's vertical position to the bar.
      _updateScrollBar();
    }

    private void _updateScrollBar()
    {
      if (_scrollView != null)
        _scrollBarWidget.ScrollPos = _scrollView.GetScrollPos().y;
    }


    /// <summary>
    /// When the user moves the bar, the view scrolls vertically to match, with x fixed at 0.
    /// </summary>
    private void _scrollMoved(ScrollBarWidget sc)
    {
      if (_scrollView != null)
      {
        _scrollView.SetScrollPos(new Geom2d.Vector(0.0f, sc.ScrollPos));
      }
    }

    /// <summary>
    /// Entry point after spawning. The invited list is read once, before the request, and each
    /// entry is compared as suffix plus id. A null friend list still reaches _init, which then
    /// shows an empty, disabled list.
    /// </summary>
    public void SetSn(SocialApi snApi)
    {
      List<SocialFriendData> data = new List<SocialFriendData>();
      List<string> invitedFriends = GameSettings.GetInvitedFriends();
      _snApi = snApi; 
      _snApi.FriendRequest(list =>
    {
      if (list != null)
      {
       foreach (var dict in list)
       {
         if (!invitedFriends.Contains(_snApi.GetSuffix() + dict["id"]))
         {
           data.Add(new SocialFriendData(dict["name"], dict["id"], dict["id2"], GameData.invitesData.configData.GetSnId(_snApi.GetSuffix())));
         }
       }
      }
      _init(data);
    });
    }
  }
}
