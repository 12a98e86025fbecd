/*
 * Main invite-friends dialog, showing the daily invite reward, a row of milestone rewards with
 * progress toward the next one, and buttons to claim a reward or invite friends. SetUpForm runs on
 * construction and after each successful claim. It sorts reward prototypes by friend count, fills
 * the milestone widgets, then computes progress. Inviting checks the daily limit, opens
 * SnLoginForm, and spawns AddInvitesForm for a logged-in API. A static field holds the single open
 * instance; Spawn sets it and destruction clears it.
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
  public class InviteFriendsForm : DialogForm
  {
    /// <summary>
    /// Switch state names: the progress bar, or the take button, chosen in _showConfirmedRewards.
    /// </summary>
    private const string _SWITCH_PROGRESS_STATE = "progress";
    private const string _SWITCH_BUTTON_STATE = "button";

    [BindWidget("label_reward")]
    private TextWidget _labelReward;

    [BindWidget("reward_progress")]
    private ProgressWidget _progress;

    [BindWidget("progress_container")]
    private Widget _progressContainer;

    [BindWidget("switch_progress_button")]
    private SwitchWidget _switchProgress;

    [BindWidget("button_take")]
    private ButtonWidget _btnTake;

    [BindWidget("button_invite")]
    private ButtonWidget _btnInvite;

    [BindWidget("reward_progress_text")]
    private TextWidget _rewardProgressText;

    /// <summary>
    /// Kept so it can be destroyed once an API has been chosen.
    /// </summary>
    private SnLoginForm _snLoginForm; 

    private static InviteFriendsForm _instance = null;
    /// <summary>
    /// Direct children of progress_container of this type, in child order; entry i pairs with the
    /// i-th sorted reward.
    /// </summary>
    private List<InviteFriendsProgressWidget> _progressWidgetsList = new List<InviteFriendsProgressWidget>();

    public InviteFriendsForm()
    {
    }
    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InviteFriends/InviteFriendsForm");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      foreach (Widget w in _progressContainer.ChildList)
      {
        if (w is InviteFriendsProgressWidget)
        {
          _progressWidgetsList.Add(w as InviteFriendsProgressWidget);
        }
      }
      _btnTake.pressed += _OnBtnTake;
      _btnInvite.pressed += (w)=>{_ShowInvites(); };
      SetUpForm();
    }

    private void _ShowInvites()
    {
      // With no lastTimeData, the daily limit check is skipped.
      if (GameData.invitesData.lastTimeData != null && GameData.invitesData.lastTimeData.InvitesCountOnSameDay >= GameData.invitesData.configData.MaxCountInvitedFriendsPerDay)
      {
        MessageForm.Warning("INVITE_FRIENDS_DAILY_LIMIT");
        return;
      }
      // On a logged-in API, closes the login form and opens the friend picker; otherwise it only
      // logs.
      Action<SocialApi> getSnCB = (api) =>
        {
          if (api != null && api.isLogin)
          {
            if (_snLoginForm != null)
            {
              _snLoginForm.Destroy();
              _snLoginForm = null;
            }
            Spawn<AddInvitesForm>().SetSn(api);
          }
          else
          {
            Log.e("Failed to choose social api");
          }
        };
      _snLoginForm = SnLoginForm.Show(null, getSnCB);
    }

    /// <summary>
    /// Does nothing without configData, and milestones are filled only when the reward list is
    /// non-empty.
    /// </summary>
    public void SetUpForm()
    {
      if (GameData.invitesData.configData != null)
      {
        _fillDailyInviteStatus();
        if (GameData.invitesData.userInvites != null && GameData.invitesData.userInvites.rewardsPrototype != null && GameData.invitesData.userInvites.rewardsPrototype.Count>0)
        {
          // Rewards are kept sorted by friend count.
          GameData.invitesData.userInvites.rewardsPrototype = GameData.invitesData.userInvites.rewardsPrototype.OrderBy(rd => rd.friendsCount).ToList();
          _fillClaimedRewards();
          _showConfirmedRewards();
        }
      }
    }
    private void _OnBtnTake(ButtonWidget w)
    {
      var query = NetworkClient.SendQuery("get.sn_grfi", null, true);
      query.addEventListener(evt => 
        {
          var networkEvent = evt as NetworkQueryEvent;
          var clientMsg = networkEvent.owner as ClientMsg;
          var protocolModel = clientMsg.GetModel<RewardForInvitePrototypeProtocolModel>();
          // On failure nothing changes; the listener returns true either way.
          if (networkEvent.isSuccess && protocolModel != null)
          {
            int lastCount = protocolModel.friendsCount;
            GameData.invitesData.userInvites.ChangeConfirmedCount(lastCount);

            // The matching widget is found by its friend count, not by index.
            for (int i=0; i<_progressWidgetsList.Count; i++)
            {
              if (_progressWidgetsList[i].GetCount() == lastCount)
              {
                _progressWidgetsList[i].SetOkLabel(true);
                _progressWidgetsList[i].ShowAnim();
              }
            }
            SetUpForm(); 
          }
          return true;
        });
    }


    /// <summary>
    /// Reached milestones get full progress, and prevFork records whether the last reached one lies
    /// beyond the last claimed index. At the first unreached milestone, the fraction goes to its
    /// widget and to the main bar, then the loop stops. With milestones 1, 5, 10, last claimed
    /// index 0 and 6 friends: i=1 is reached and 0&lt;1 gives true; i=2 gives 0.6, so the take
    /// button shows.
    /// </summary>
    private void _showConfirmedRewards()
    {
       var claimCount = GameData.invitesData.userInvites.rewardsPrototype.Count;
       var realFriendsInvited = GameData.invitesData.userInvites.GetTotalConfirmedFriends();

       bool prevFork = false;
      for (int i=0; i<claimCount; i++)
      {
        if (realFriendsInvited >= GameData.invitesData.userInvites.rewardsPrototype[i].friendsCount)
        {
          prevFork = GameData.invitesData.userInvites.GetLastClaimedRewardIndex() < i;
          if (i < _progressWidgetsList.Count)
            _progressWidgetsList[i].SetProgress(1.0f);
        }
        else
        {
          float progress = (float)realFriendsInvited/ (float)GameData.invitesData.userInvites.rewardsPrototype[i].friendsCount;
          if (i < _progressWidgetsList.Count)
            _progressWidgetsList[i].SetProgress(progress);
          _progress.Value = progress;
          _rewardProgressText.Format(realFriendsInvited, GameData.invitesData.userInvites.rewardsPrototype[i].friendsCount);
          realFriendsInvited = 0;
          break;
        }
      }

      _switchProgress.Switch(prevFork ? _SWITCH_BUTTON_STATE : _SWITCH_PROGRESS_STATE);
      // Hidden once the last claimed index is the final milestone.
      _switchProgress.Visible = !(GameData.invitesData.userInvites.GetLastClaimedRewardIndex() == claimCount - 1);
    }

    /// <summary>
    /// The reward text combines stars and money. The label hides when IsSameDate matches the server
    /// time and stays visible when lastTimeData is null.
    /// </summary>
    private void _fillDailyInviteStatus()
    {
      var rewardData = new RewardData();
      rewardData.stars = GameData.invitesData.configData.EveryDayRewardForInviteFriendsStars;
      rewardData.money = GameData.invitesData.configData.EveryDayRewardForInviteFriendsMoney;
      string rewardString = rewardData.buildText(GameRender.IconSize.BIG, false, false);

      _labelReward.Text = TextManager.Singleton.ParseAndFormat("INVITE_FRIENDS_FORM_REWARD", rewardString);

      if (GameData.invitesData.lastTimeData != null)
      {
         _labelReward.Visible = !GameData.invitesData.lastTimeData.IsSameDate(GameCore.LogicSession.serverTimeL);
      }
    }

    /// <summary>
    /// Fill progress widgets with reward data and mark claimed rewards
    /// </summary>
    private void _fillClaimedRewards()
    {
      // Milestones whose friend count is at most lastRewardFriendCount are marked complete.
      // Rewards beyond the number of widgets are ignored.
      int claimCount = GameData.invitesData.userInvites.rewardsPrototype.Count;
      int lastRewardCount = GameData.invitesData.userInvites.lastRewardFriendCount;
      for (int i = 0; i < claimCount; i++)
      {
        if (i < _progressWidgetsList.Count)
        {
          _progressWidgetsList[i].SetCount(GameData.invitesData.userInvites.rewardsPrototype[i].friendsCount);
          _progressWidgetsList[i].SetReward(GameData.invitesData.userInvites.rewardsPrototype[i]);
          if (lastRewardCount >= GameData.invitesData.userInvites.rewardsPrototype[i].friendsCount)
          {
            _progressWidgetsList[i].SetProgress(1.0f);
            _progressWidgetsList[i].SetOkLabel(true);
          }
        }
      }
    }


    protected override void _OnDestroyed()
    {
        _instance = null;
        base._OnDestroyed();
     }

 

    /// <summary>
    /// Throws if a form is already open; this is the only place _instance is set.
    /// </summary>
    public static InviteFriendsForm Spawn()
    {
        if (_instance != null)
            throw new InvalidOperationException();

        _instance = Spawn<InviteFriendsForm>();
        return _instance;
    }

    /// <summary>
    /// Returns null when no form is open.
    /// </summary>
    public static InviteFriendsForm Get()
    {
        return _instance;
    }
  }
}
