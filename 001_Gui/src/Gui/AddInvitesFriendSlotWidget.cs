/*
 * One row of the invite list, holding a friend's SocialFriendData and showing the friend's name
 * and a checkbox that the owning form reads, sets and subscribes to.
 */
using System;
using Logic;
using static GameCore;
using Common;
using static Logic.EventDispatcher;
using Network;
using Gui;
using Logic.ProtocolModels;

namespace Gui
{
  public class AddInvitesFriendSlotWidget : AnchorWidget
  {
    [BindWidget("text_player")]
    private TextWidget _lblName;
    [BindWidget("check_friend")]
    private CheckBoxWidget _checkFriend;

    private SocialFriendData _socData;
    public AddInvitesFriendSlotWidget()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InviteFriends/AddInvitesFriendSlotWidget");
    }

    public bool IsChecked()
    {
      return _checkFriend.GetStatus() == CheckBoxWidget.Status.Checked;
    }

    public void Select(bool value)
    {
      _checkFriend.SetStatus(value ? CheckBoxWidget.Status.Checked : CheckBoxWidget.Status.Unchecked);
    }

    public SocialFriendData GetSocialData()
    {
      return _socData;
    }

    public void SetSocialData(SocialFriendData socialFriendData)
    {
      // Null data is still stored, so GetSocialData then returns null, and the name label keeps
      // its previous text.
      _socData = socialFriendData;
      if (_socData != null)
      {
        _lblName.Text = _socData.PlayerName; 
      }
    }
    
    /// <summary>
    /// Each call adds another handler and does not replace earlier ones.
    /// </summary>
    public void AddCheckBoxSubscriber(Action<CheckBoxWidget> a)
    {
      _checkFriend.pressed += a;
    }    
  }  
}
