/*
 * Renders one request to join a group: the applicant's name with its age, message, level and
 * portrait, plus approve and revoke buttons that send group.app_join or group.cancel_join. Tapping
 * the row opens a hero hint. When the request carries no portrait, the look is fetched through
 * GameData.getLook, and _updateLook stores it in the request data only if the widget still shows
 * that hero.
 */
using System;

using UnityEngine;

using static GameCore;
using Common;
using Logic;
using Logic.Group;
using Logic.ProtocolModels;

namespace Gui
{
  // элемент списка заявок на вступление в группу
  public class JoinItemWidget : AnchorWidget
  {

    [BindWidget("portrait")]
    private HeroPortraitWidget _portrait;
    [BindWidget("lvl")]
    private TextWidget _textLevel;
    [BindWidget("label_name")]
    private TextWidget _labelName;
    [BindWidget("label_msg")]
    private TextWidget _labelMsg;
    [BindWidget("button_join")]
    private ButtonWidget _btnJoin;
    [BindWidget("button_cancel")]
    private ButtonWidget _btnCancel;
    [BindWidget("buttons_group")]
    private AnchorWidget _buttonsGroup;

    private JoinItemData _data;

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();

      // This full-size touch area is what opens the hero hint for the whole row.
      TouchAreaWidget touchHint = SpawnChild<TouchAreaWidget>();
      touchHint.AutoSize = WidgetAutoSize.Fill;
      touchHint.tapped += (TouchAreaWidget w) =>
      {
        HeroHintForm hintForm = Spawn<HeroHintForm>();
        hintForm.Init(_portrait.getHeroData());
        hintForm.SetHintedPos(w.LastTouchPos);
      };

      ApplyProto("Group/JoinItemWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      _btnJoin.pressed += _btnJoin_pressed;
      _btnCancel.pressed += _btnCancel_pressed;
      _portrait.ConsumeTouches = true;
      _labelName.ConsumeTouches = true;
    }

    public JoinItemData GetData()
    {
      return _data;
    }

    private void _updatePortrait(JoinItemData joinItemData)
    {
      if (joinItemData.portraitData == null)
      {
        return;
      }

      if (_portrait != null)
      {
        _portrait.setPortraitData(joinItemData.portraitData, -1, false);
        _portrait.setHeroData(joinItemData.portraitData);
      }
    }

    public void Init(JoinItemData joinItemData)
    {
      // The row grows to fit the message. Example: the message label is 40 high but its text needs
      // 70, so it grows by 30, and the row height becomes at least the label's Y plus 70 plus the
      // button group's height.
      UpdateView(true);
      _data = joinItemData;
      if (joinItemData != null)
      {
        _labelName.Text = _buildNameText(joinItemData.data.hid, joinItemData.data.n, joinItemData.data.tm, true);
        _labelMsg.Text = joinItemData.data.msg;
        _textLevel.Text = TextManager.Singleton.ParseAndFormat("GROUP_JOIN_HERO_LVL_TEXT", joinItemData.data.level);
        Geom2d.Size size = _labelMsg.GetActualSize(_labelMsg.Width);
        float bottomGroupHeight = _buttonsGroup != null ? _buttonsGroup.Height : 0;
        float tailOffset = size.height - _labelMsg.Height;
        if (tailOffset > 0)
        {
          _labelMsg.Height += tailOffset;
        }
        float rightHeight = _labelMsg.Y + _labelMsg.Height + bottomGroupHeight;
        if (rightHeight > Height)
        {
          Height = rightHeight;
        }

		bool isLeader = GroupForm.Get().group().isLeader();
		// The leader flag is ORed into the shared request data, so a leader keeps both buttons no
		// matter which flags were passed in.
		joinItemData.canJoinRequests |= isLeader;
		joinItemData.canCancelRequests |= isLeader;

        _btnJoin.Visible = joinItemData.canJoinRequests;
        _btnCancel.Visible = joinItemData.canCancelRequests;

        if (joinItemData.portraitData == null)
        {
          _initPortrait(joinItemData.data.hid);
        }
        _updatePortrait(joinItemData);
      }
    }

    private void _btnJoin_pressed(ButtonWidget button)
    {
      JoinItemData data = _data;
      if (data != null)
      {
        Logic.HeroData hero = GameData.heroes.Get(data.data.hid) as Logic.HeroData;
        // Approving a hero known to be below INFLUENCE_LEVEL first shows a warning, and
        // _handleJoin sends the approval only if it is accepted. An unknown hero is approved
        // directly.
        if (hero != null && hero.lvl < HeroData.INFLUENCE_LEVEL)
        {
          MessageForm.Warning()
                     .setMessageText("GROUP_JOIN_INFLUENCE_REQ_LEVEL_TEXT", data.data.n)
                     .setAction(_handleJoin, "GROUP_JOIN_ACCEPT_LABEL");
        }
        else
        {
          GroupMembershipApproveJoinRequestProtocolModel ev = new GroupMembershipApproveJoinRequestProtocolModel();
          ev.requestId = data.data.id;
          NetworkClient.SendQuery("group.app_join", ev, true, 15);
        }
      }
    }

    private void _btnCancel_pressed(ButtonWidget obj)
    {
      JoinItemData data = _data;
      if (data != null)
      {
        GroupMembershipRevokeJoinRequestProtocolModel ev = new GroupMembershipRevokeJoinRequestProtocolModel();
        ev.requestId = data.data.id;
        NetworkClient.SendQuery("group.cancel_join", ev, true, 15);
      }
    }

    private string _buildNameText(int heroId, string name, long time, bool useLink)
    {
      DateTime timeDate = Logic.LogicSession.UnixTimeToDateTime(time);
      DateTime currentTimeDate = DateTime.UtcNow;
      long timeDiff = (long)(currentTimeDate - timeDate).TotalMilliseconds;
      // Example: a request 5 hours old gives numHours 5 and a relative time. One 30 hours old
      // shows its local date. Either way the date is wrapped in parentheses and colored grey.
      int numHours = (int)(timeDiff / HoursFormatter.MILLISECONDS_IN_HOUR);
      string dateString;
      if (numHours < 24)
      {
        dateString = TextHelper.formatTimeAgo(timeDiff);
      }
      else
      {
        dateString = TextHelper.formatDate(timeDate.ToLocalTime());
      }
      dateString = " (" + dateString + ")";

      string nameString = useLink ? Strings.BuildHeroLink(name, heroId) : FormattedText.getBold(name);
      nameString += FormattedText.getColored(dateString, 0x888888u);
      return nameString;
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
      return true;
    }

    private void _updateLook(HeroLook look)
    {
      JoinItemData data = _data;
      // The id check drops a look that arrives after the widget was re-initialised with a
      // different request.
      if (data != null && data.data.hid == look.id)
      {
        data.portraitData = look;
        _updatePortrait(data);
      }
    }

    private void _handleJoin(bool result)
    {
      if (result)
      {
        JoinItemData data = _data;
        if (data != null)
        {
          GroupMembershipApproveJoinRequestProtocolModel ev = new GroupMembershipApproveJoinRequestProtocolModel();
          ev.requestId = data.data.id;
          NetworkClient.SendQuery("group.app_join", ev, true, 15);
        }
      }
    }
  }

  /// <summary>
  /// Per-row model for JoinItemWidget. Init may set both can-flags, and portraitData is filled once
  /// the look loads.
  /// </summary>
  public class JoinItemData
  {
    public GroupJoinReqData data;
    public bool canJoinRequests;
    public bool canCancelRequests;
    public UnitRenderData portraitData;

    public JoinItemData(GroupJoinReqData data, bool canJoinRequests, bool canCancelRequests)
    {
      this.data = data;
      this.canJoinRequests = canJoinRequests;
      this.canCancelRequests = canCancelRequests;
    }
  }
}
