/*
 * Drives the war tab of the group panel for one group: its war status, its last three war results,
 * its immunity hours and a join or attack button. Callers pass the group through update and the
 * viewer's rights through setPolicy. Both end by refreshing the immunity row and the button, and
 * update also moves the WarBecameFree and WarOpponentTimeGrowth listeners from the old group to
 * the new one. OnSwitchIn requests missing data and hooks _updateTime to server time ticks;
 * OnSwitchOut and _OnDestroy unhook it. The button either sends war.check for the viewed group or
 * opens the group rating to pick a target.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using static GameCore;
using Common;
using Logic;
using Logic.Group;
using Logic.ProtocolModels;

namespace Gui
{
  /// <summary>
  ///  Вкладка войны панели "Группа"  
  /// </summary>
  [TypeName("group_war")]
  public sealed class GroupTabWarWdget : Widget, Group.IGroupTab
  {

    /// <summary>
    /// Number of history slots shown; it must match the three slots collected into
    /// historySlotsVector.
    /// </summary>
    private const int  RESULT_HISTORY_SIZE = 3;
    /// <summary>
    /// Minimum number of hours left before the target's immunity starts; below this, an attack asks
    /// for confirmation first.
    /// </summary>
    private const int WAR_HOURS_LENGTH = 6;
    [BindWidget("group_war_status")]
    private WarStatusWidget _groupWarStatus;

    // ------------------------------------------------------------
    // Виджет списка сражений (группа_земля_вражда) 
    // ------------------------------------------------------------

    [BindWidget("history_list")]
    private Widget _historyList;

    [BindWidget("result_1")]
    private WarResultSlotWidget _warResult1;
    [BindWidget("result_2")]
    private WarResultSlotWidget _warResult2;
    [BindWidget("result_3")]
    private WarResultSlotWidget _warResult3;
    /// <summary>
    /// Bound result slots in display order; slot i shows warHistory[i].
    /// </summary>
    private WarResultSlotWidget[] historySlotsVector;

    [BindWidget("history_empty")]
    private Widget _historyEmpty;

    // ------------------------------------------------------------
    // Лэйблы отображения неуязвимости группы (time_immunity)
	  // ------------------------------------------------------------
    [BindWidget("label_time_none")]
    private TextWidget _lblTimeNone;
    [BindWidget("label_time_permission")]
    private TextWidget _lblTimePermission;
    [BindWidget("button_edit_permission")]
    private ButtonWidget _btnEditPermission;
    /// <summary>
    /// True shows the immunity hours read-only; false shows the editable label and the edit button.
    /// </summary>
    private bool _immunityComponentNone;

    // ------------------------------------------------------------
    // Кнопки (footer_bot_panel)
    // ------------------------------------------------------------		
    [BindWidget("button_join_war")]
    private ButtonWidget _btnJoinWar;
    
    [BindWidget("button_war_policy")]
    private ButtonWidget _btnWarPolicy;
   
    // ------------------------------------------------------------

    private bool _showBtn;
    /// <summary>
    /// Set by _updateButton: true makes _onOk attack _group, false opens the rating to find a
    /// target.
    /// </summary>
    private bool _isAttack;
    private GroupData _group = null;
	
	
    // ------------------------------------------------------------
    // разрешения на изменения назначения неуязвимости
    // ------------------------------------------------------------
    private bool _canChangeWar;
    /// <summary>
    /// The group's immunityActive as of the last update; _updateTime compares it with the current
    /// value and reruns update when they differ.
    /// </summary>
    private bool _immunityActive;

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Group/GroupTabWarWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      historySlotsVector = new WarResultSlotWidget[] { _warResult1, _warResult2, _warResult3 };

      _btnEditPermission.pressed += _onImmunityEdit;
      _btnJoinWar.pressed += _onOk;
      _btnWarPolicy.pressed += _btnWarPolicy_pressed;

    }

    protected override void _OnDestroy()
    {
      
      // Also unhooked here, so a tab destroyed while switched in stops receiving ticks.
      Logic.LogicSession.serverTimeEvent -= _updateTime;
      _clearGroup();
      base._OnDestroy();
    }

    public void update(GroupData groupData)
    {
      // Listeners move only when a different group object arrives, so repeated updates with the
      // same object keep a single subscription.
      if (_group != groupData)
      {
        _clearGroup();
        _group = groupData;
        _group.addEventListener(GameEvent.WarBecameFree, _onResetCooldown);
        _group.addEventListener(GameEvent.WarOpponentTimeGrowth, _onPayCooldown);
      }
      _immunityActive = groupData.immunityActive;

      _updateHistoryList(_group);

      _groupWarStatus.update(_group);

      _updateImmunity();
      _updateButton();
    }

    private void _clearGroup()
    {
      if (_group != null)
      {
        _group.removeEventListener(GameEvent.WarBecameFree, _onResetCooldown);
        _group.removeEventListener(GameEvent.WarOpponentTimeGrowth, _onPayCooldown);
        _group = null;
      }
    }

    private void _updateHistoryList(GroupData group)
    {
      List<ShortWarInfoData> warHistory = group.warHistory;
      int notEmptyCount = 0;
      // Example: with two history entries, slots 0 and 1 are filled and shown and slot 2 is
      // hidden. With a null history, all slots are hidden and the empty placeholder shows instead.
      for (int i = 0; i < RESULT_HISTORY_SIZE; i++)
      {
        WarResultSlotWidget slot = historySlotsVector[i];
        ShortWarInfoData data = null;
        if (warHistory != null)
        {
          if (i < warHistory.Count)
          {
            data = warHistory[i];
          }
          if (slot != null && data != null)
          {
            notEmptyCount++;
            slot.SetGroupId(group.id);
            // The second argument is true for odd indexes, so slot 1 gets the alternate look.
            slot.InitData(data, i%2 == 1);
          }
        }
        slot.Visible = data != null;
      }
      _historyList.Visible = notEmptyCount != 0;
      _historyEmpty.Visible = notEmptyCount == 0;
    }

    // ------------------------------------------------------------
    public void setPolicy(GroupPolicy policy)
    {
      // A group leader may always change war settings, even when the policy flag is off.
      _canChangeWar = policy.groupWar || 
        (_group != null && _group.isLeader());
      _updateImmunity();
      _updateButton();
    }

    private void _updateImmunity()
    {
      // Editing is offered only for the viewer's own group while it has no active immunity, is
      // neither defending nor attacking, and the viewer has rights. Any other case shows the
      // read-only label.
      _immunityComponentNone = true;
      if (_group != null
          && _group.isYours() 
          && !_group.immunityActive 
          && _group.warStatus != (int)WarStatus.Defending 
          && _group.warStatus != (int)WarStatus.Attacking 
          && _canChangeWar) 
      {
        _immunityComponentNone = false;
      }

      string beginTimeString = TextHelper.MakeTime(_group.warImmunityStart, 0, 0);
      string endTimeString = TextHelper.MakeTime(_group.warImmunityEnd, 0, 0);
      string warIText = TextManager.Singleton.ParseAndFormat("GROUP_WAR_IMMUNITY_TIME", beginTimeString, endTimeString);
      if (_immunityComponentNone)
      {
        _lblTimeNone.Text = warIText;
        _lblTimeNone.Visible = true;
        _lblTimePermission.Visible = false;
        _btnEditPermission.Visible = false;
      }
      else
      {
        _lblTimePermission.Text = warIText;
        _lblTimePermission.Visible = true;
        _btnEditPermission.Visible = true;
        _lblTimeNone.Visible = false;
      }
    }

    private void _updateButton()
    {
      // Whether the button shows depends first on the viewer's own group, which must be free or
      // held and have war rights.
      GroupData heroGroup = GameData.heroGroup;

      _showBtn = false;
      if (heroGroup != null && _group != null)
      {
        if (heroGroup.policy.groupWar || heroGroup.isLeader())
        {
          if (heroGroup.warStatus == (int)WarStatus.FreeForWar || heroGroup.warStatus == (int)WarStatus.Holded)
          {
            if (!heroGroup.immunityActive && !_group.immunityActive)
            {
              // Viewing another group offers an attack only when that group is Holded. Viewing the
              // viewer's own group offers a target search instead.
              if (_group.id != heroGroup.id)
              {
                if (_group.warStatus == (int)WarStatus.Holded)
                {
                  _isAttack = true;
                  _btnJoinWar.Text = TextManager.Singleton.GetText("WAR_ATTACK_GROUP");
                  _showBtn = true;
                }
              }
              else
              {
                _btnJoinWar.Text = TextManager.Singleton.GetText("WAR_FIND_GROUP_TO_ATTACK");
                _isAttack = false;
                _showBtn = true;
              }
            }
          }
        }
      }
      _btnJoinWar.Visible = _showBtn;
    }
    

    private void _updateTime(DateTime time)
    {
      // The server time is divided by 1000 before it is compared with _group.wtm and
      // warInfo.start.
      double now = Logic.LogicSession.DateTimeToUnixTime(time) / 1000d;
      if (_group != null)
      {
        // проверяем не пора ли обновить расписание групп
        if (_group.warStatus == (int)WarStatus.Obstructing || _group.warStatus == (int)WarStatus.FreeForWar)
        {
          // Once wtm has passed, group.wst is sent on every tick while this condition still holds.
          if (now > _group.wtm)
          {
            NetworkClient.SendQuery("group.wst");
          }
        }

        if(_group.immunityActive != _immunityActive)
          update(_group);

        WarInfoData warInfo = _group.warInfo;
        // Changes the war info's st field locally and notifies its listeners once the start time
        // has passed.
        if (warInfo != null && warInfo.status == 2 && now > warInfo.start)
        {
          warInfo.st = 3;
          warInfo.notify();
        }

        _groupWarStatus.updateTime(time);
      }
    }

    private void _onOk(ButtonWidget button)
    {
      if (_showBtn)
      {
        if (_isAttack)
        {
          // начать сражение
          DateTime serverTime = GameCore.LogicSession.serverTime;
          int hour = serverTime.Hour;

          // ограничение в 6 часов
          int immunityStart = _group.warImmunityStart;
          // The hour of day wraps past midnight. Example: immunity starts at 2 and the server hour
          // is 22, so 2 becomes 26 and the duration is 4. That is under 6, so a warning asks for
          // confirmation. With start 20 at hour 10, the duration is 10 and the war starts at once.
          if (immunityStart < hour)
            immunityStart += 24;
          int  durationHourse = immunityStart - hour;
          if (durationHourse < WAR_HOURS_LENGTH)
          {
            string hourString = durationHourse +" "+ TextHelper.getHourLabel(durationHourse);
            MessageForm.Warning()
              .setMessageText("WAR_WANT_TO_START_SMALLER_DURATION", hourString)
              .setTitleText("WAR_START_WAR").setActionHandler(onAttack);
          }
          else
          {
            startWar();
          }
        }
        else
        {
          // выбрать группу для нападения
		    RatingForm.Spawn(RatingForm.RatingContentPage.Group, true);
        }
      }
    }

    private void onAttack(bool result)
    {
      // Only a confirmed warning starts the war.
      if(result)
        startWar();
    }

    private void startWar()
    {
      WarStartRequestProtocolModel ev = new WarStartRequestProtocolModel();
      ev.groupId = _group.id;
      NetworkClient.SendQuery("war.check", ev);
    }

    private bool _onResetCooldown(Logic.Event evt)
    {
      _updateButton();
      // The button is refreshed too, because a group that became free may now be allowed to
      // attack.
      _groupWarStatus.resetCooldown();
      return false;
    }

    private bool _onPayCooldown(Logic.Event evt)
    {
      _groupWarStatus.payCooldown();
      return false;
    }

    private void _onImmunityEdit(ButtonWidget button)
    {
      if (_canChangeWar)
      {
        WarImmunityForm.Spawn();
      }
    }
    
    public void checkData()
    {
      if (_group != null)
      {
        // History is fetched together with the group info only while it has never been loaded.
        if (_group.warHistory == null)
        {
          GroupInfoRequestProtocolModel ev = new GroupInfoRequestProtocolModel();
          ev.id = _group.id;
          ev.warHistory = true;
          ev.info = true;
          NetworkClient.SendQuery("group.info", ev, true, 15);
        }
        // War details are needed only during a battle, and only if they are not loaded yet.
        if (_group.warStatus == (int)WarStatus.Defending || _group.warStatus == (int)WarStatus.Attacking)
        {
          if (_group.warInfo == null)
          {
             Logic.ProtocolModels.WarInfoRequestProtocolModel ev = new WarInfoRequestProtocolModel();
             ev.warId = _group.wid;
             NetworkClient.SendQuery("war.info", ev);
          }
        }
      }
    }

    private void _btnWarPolicy_pressed(ButtonWidget button)
    {
      Widget.Spawn<RulesFormBase>(RulesFormBase.RulesFormType.War.ToString());
    }

    public void OnSwitchIn()
    {
      checkData();
      // The war notification is cleared only when the viewer has a group and this tab shows that
      // group.
      if (GameData.heroGroup.id > 0 && _group.id == GameData.heroGroup.id)
      {
        GameData.notificationData.clearNotification("group_war");
      }
      Logic.LogicSession.serverTimeEvent += _updateTime;
      // Refreshes at once instead of waiting for the next tick.
      _updateTime(GameCore.LogicSession.serverTime);
    }

    public void OnSwitchOut()
    {
      Logic.LogicSession.serverTimeEvent -= _updateTime;
    }
  }
}
