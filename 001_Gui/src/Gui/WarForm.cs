/*
 * Shows one group war as a two-column screen: the left column is the hero's own group (or the
 * attackers when the hero is only watching), and the right column is the opponent (or the
 * defenders). show() reuses an open form or spawns one, then loads the war from the cached
 * GameData copy or asks the server for it. _initWarInfo rebuilds everything from that data in a
 * fixed order: portraits, member slots, sorting, scroll ranges, titles, leader and buffs. Later
 * changes come back through the data listener into _updateWar, and the session's server-time tick
 * drives the countdowns, buff timers and periodic refresh. One shared scroll bar keeps both
 * columns' scroll views in step, each clamped to its own range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Logic;
using Event = Logic.Event;
using Common;
using GameUtils;
using Gui.Group;

namespace Gui
{
  public sealed class WarForm : MainForm
  {
    /// <summary>
    /// Sort keys for a column. They are used as keys in _sortCheck and matched in _slotsOrder
    /// against member level, coins and loot.
    /// </summary>
    private const int SORT_LEVEL = 1;
    private const int SORT_COINS = 2;
    private const int SORT_LOOT  = 3;

    /// <summary>
    /// Sort directions stored in _sortOrderLeft and _sortOrderRight. Any value other than ASC sorts
    /// descending.
    /// </summary>
    public const int SORT_DIRECTION_DESC = 1;
    public const int SORT_DIRECTION_ASC= 2;

    /// <summary>
    /// Column identifiers, used as keys in _sortCheck and _sideMembers.
    /// </summary>
    public const int SLOTS_LEFT = 1;
    public const int SLOTS_RIGHT = 2;

    public const int EMBLEM_SIZE = 60;

    /// <summary>
    /// State names passed to _footer.Switch by _updateStatus. The hero-group state is used while
    /// the hero's own war is running, the other-group state while watching someone else's running
    /// war, and the results state otherwise.
    /// </summary>
    private const string FOOTER_STATE_HERO_GROUP  = "my_group";

    private const string FOOTER_STATE_OTHER_GROUP = "other_group";

    private const string FOOTER_STATE_RESULT = "results";

    public const string BUFF_WAR_ATTACK   = "war_attack";

    public const string BUFF_WAR_DEFEND   = "war_defend";

    /// <summary>
    /// Both periods are in milliseconds, like serverTimeL. Spectators poll the war every 30 s, and
    /// the refresh button stays disabled for 5 s after each press.
    /// </summary>
    private const long REFRESH_TIME = 30 * 1000;

    private const long BUTTON_REFRESH_TIME = 5 * 1000;

    [BindWidget("title_left")]
    private WarFormTitleWidget _titleLeft;

    [BindWidget("title_right")]
    private WarFormTitleWidget _titleRight;

    [BindWidget("statecomp_footer")]
    private SwitchWidget _footer;

    [BindWidget("button_buy_attack")]
    private ButtonWidget _btnBuyAttack;

    [BindWidget("attack_hint")]
    private TouchAreaWidget _touchAttack;

    [BindWidget("button_buy_defense")]
    private ButtonWidget _btnBuyDefense;

    [BindWidget("defense_hint")]
    private TouchAreaWidget _touchDefense;

    [BindWidget("button_buy_support")]
    private ButtonWidget _btnBuySupport;

    [BindWidget("support_hint")]
    private TouchAreaWidget _touchSupport;

    [BindWidget("button_refresh")]
    private ButtonWidget _btnRefresh;

    [BindWidget("attack_buff_info")]
    private Widget _attackBuffInfo;

    [BindWidget("defense_buff_info")]
    private Widget _defenseBuffInfo;

    [BindWidget("attack_info_label")]
    private TextWidget _activeAttackLabel;

    [BindWidget("attack_info_timer")]
    private TextWidget _activeAttackTimer;

    [BindWidget("defense_info_label")]
    private TextWidget _activeDefenseLabel;

    [BindWidget("defense_info_timer")]
    private TextWidget _activeDefenseTimer;

    [BindWidget("label_war_time")]
    private TextWidget _warTimeLabel;

    [BindWidget("label_footer_results")]
    private TextWidget _resultsLabel;

    [BindWidget("button_rules")]
    private ButtonWidget _btnRules;

    [BindWidget("check_sort_level_1")]
    private SortCheckLabelWidget _checkSortLevel_1;

    [BindWidget("check_sort_coins_1")]
    private SortCheckLabelWidget _checkSortCoins_1;

    [BindWidget("check_sort_loot_1")]
    private SortCheckLabelWidget _checkSortLoot_1;
    
    [BindWidget("check_sort_level_2")]
    private SortCheckLabelWidget _checkSortLevel_2;

    [BindWidget("check_sort_coins_2")]
    private SortCheckLabelWidget _checkSortCoins_2;

    [BindWidget("check_sort_loot_2")]
    private SortCheckLabelWidget _checkSortLoot_2;

    [BindWidget("scroll_view_left")]
    private ScrollView _scrollViewLeft;

    [BindWidget("scroll_view_right")]
    private ScrollView _scrollViewRight;

    [BindWidget("slots_scroll")]
    private ScrollBarWidget _scrollBarWidget;

    /// <summary>
    /// Имена виджетов и их сортировку
    /// </summary>
    private Dictionary<int, Dictionary<int, SortCheckLabelWidget>> _sortCheck = new Dictionary<int, Dictionary<int, SortCheckLabelWidget>>();

    private StackWidget _scrollableStackLeft;
    private StackWidget _scrollableStackRight;

    /// <summary>
    /// Portrait geometry keyed by member id, built in one batch by _initPortraits and read by each
    /// slot and by WarBuySupportForm.
    /// </summary>
    private Dictionary<int, GeometrySnapshot> _portraits;

    private WarInfoData _warInfo;

    private int _warId = 0;
    /// <summary>
    /// War status last applied to the footer and slots. Set to -1 whenever new war data is bound,
    /// so the next _updateWar always runs _updateStatus.
    /// </summary>
    private int _curStatus;

    /// <summary>
    /// Our group or attackers
    /// </summary>
    private GroupWarInfoData _leftGroupInfo;

    /// <summary>
    /// Opponent or defenders
    /// </summary>
    private GroupWarInfoData _rightGroupInfo;

    /// <summary>
    /// Slot widgets for each column, keyed by SLOTS_LEFT or SLOTS_RIGHT, in creation order. The
    /// stacks hold them in sorted order.
    /// </summary>
    private Dictionary<int, List<GroupWarMemberSlotWidget>> _sideMembers = new Dictionary<int, List<GroupWarMemberSlotWidget>>();

    /// <summary>
    /// Current sort key and direction for each column. They are read by _sortMembers and
    /// _setCheckSortState and captured by Store.
    /// </summary>
    private int _sortTypeLeft;
    private int _sortOrderLeft;
    private int _sortTypeRight;
    private int _sortOrderRight;

    /// <summary>
    /// Scroll range of each column's view. Only y is used, as the lowest scroll position (zero or
    /// negative), with 0 as the top.
    /// </summary>
    private Geom2d.Vector _scrollRangeLeft = Geom2d.Vector.Empty;
    private Geom2d.Vector _scrollRangeRight = Geom2d.Vector.Empty;

    /// <summary>
    /// Buff item proto
    /// </summary>
    private ItemProto _buffAttackItemProto;

    /// <summary>
    /// Buff defend item proto
    /// </summary>
    private ItemProto _buffDefendItemProto;

    /// <summary>
    /// Leader status
    /// </summary>
    private bool _isLeaderLeft;

    /// <summary>
    /// Server times in ms after which the spectator data is re-requested and the refresh button is
    /// re-enabled.
    /// </summary>
    private long _refreshTime;
    private long _refreshButtonTime;

    /// <summary>
    /// Wait_to_start battles
    /// </summary>
    private bool _waitToStartBattle;

    public WarForm()
      : base()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Group/War/WarForm");
    }

    /// <summary>
    /// Keeps at most one war form open: an existing instance is reused and its data replaced
    /// through _initShow.
    /// </summary>
    private static WarForm Spawn()
    {
      WarForm form = Get();
      if (form == null)
      {
        form = Widget.Spawn<WarForm>();
      }
      return form;
    }

    public static WarForm Get()
    {
      return Query((form) => form is WarForm) as WarForm;
    }

    /// <summary>
    /// Public entry point. A reused form rebinds only when the war's cached data object differs
    /// from the one it already shows.
    /// </summary>
    public static WarForm show(int warId)
    {
      var form = Spawn();
      if (form != null)
      {
        form._initShow(warId);
      }

      return form;
    }

    /// <summary>
    /// Cached data is shown at once. For a war the hero is not in, a background request also starts
    /// (its response is not waited on here) and the poll timer is armed. With no cached data, the
    /// form waits for the server reply, whose listener binds the data.
    /// </summary>
    private void _initShow(int warId)
    {
      _warId = warId;

      if (GameData.heroGroup != null && GameData.heroGroup.wid == warId)
      {
        GameData.notificationData.clearNotification("war");
      }

      var warInfo = GameData.getWarInfoData(warId);
      if (warInfo != null)
      {
        _initWarInfo(warInfo);
        if (!warInfo.isYourWar())
        {
          _refreshData();
        }
      }
      else
      {
        _requestDataFromServer(true);
      }
    }

    /// <summary>
    /// Static accessors for other widgets, such as member slots and the support form. They return
    /// null while no war form exists.
    /// </summary>
    public static WarInfoData getWarInfo()
    {
      var form = Get();
      if (form != null)
      {
        return form._warInfo;
      }

      return null;
    }

    public static Dictionary<int, GeometrySnapshot> GetPortraits()
    {
      var form = Get();
      if (form != null)
      {
        return form._portraits;
      }

      return null;
    }

    /// <summary>
    /// Buttons and touch areas are wired here, and both columns start sorted by level, descending.
    /// The server-time subscription is removed again in _OnDestroy.
    /// </summary>
    protected override void _OnConstructed()
    {
      base._OnConstructed();

      _btnBuyAttack.pressed += _onAttackBuff;
      _btnBuyDefense.pressed += _onDefenseBuff;
      _btnBuySupport.pressed += _onBuySupportBuff;
      _btnRefresh.pressed += _onRefresh;
      _btnRules.pressed += _onShowRules;
      _scrollBarWidget.moved += _scrollMoved;
      // Hint handlers read the buff protos without a null check, so they depend on _init having
      // found both items.
      _touchAttack.tapped += (touch) =>
        {
          HintHelper.showWarBusterHint(_buffAttackItemProto, GameData.hero.checkBuff(_buffAttackItemProto.id), _touchAttack, _btnBuyAttack);
        };
      _touchDefense.tapped += (touch) =>
      {
        HintHelper.showWarBusterHint(_buffDefendItemProto, GameData.hero.checkBuff(_buffDefendItemProto.id), _touchDefense, _btnBuyDefense);
      };
      _touchSupport.tapped += (touch) =>
      {
        HintHelper.showWarSupportHint(_touchSupport, _btnBuySupport);
      };

      // Level and loot labels are aligned to the outer edges of their column. Coins stays where
      // the layout put it.
      _initSortState(SORT_LEVEL, SORT_DIRECTION_DESC, SORT_LEVEL, SORT_DIRECTION_DESC);

      _initSortCheck(_checkSortLevel_1, SLOTS_LEFT, SORT_LEVEL, true);
      _initSortCheck(_checkSortLevel_2, SLOTS_RIGHT, SORT_LEVEL, true);

      _initSortCheck(_checkSortCoins_1, SLOTS_LEFT, SORT_COINS, false);
      _initSortCheck(_checkSortCoins_2, SLOTS_RIGHT, SORT_COINS, false);

      _initSortCheck(_checkSortLoot_1, SLOTS_LEFT, SORT_LOOT, true);
      _initSortCheck(_checkSortLoot_2, SLOTS_RIGHT, SORT_LOOT, true);

      Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Map);

      _init();

      LogicSession.serverTimeEvent += _updateTime;
      // Called once by hand so the labels show a value before the first server tick.
      _updateTime(GameCore.LogicSession.serverTime);

      _updateBuffs();
    }

    private void _initSortState(int sortTypeLeft, int sortOrderLeft, int sortTypeRight, int sortOrderRight)
    {
      _sortTypeLeft = sortTypeLeft;
      _sortOrderLeft = sortOrderLeft;
      _sortTypeRight = sortTypeRight;
      _sortOrderRight = sortOrderRight;
    }

    /// <summary>
    /// Registers one sort label for a column and key. A second registration of the same column and
    /// key only logs and attaches no handler. Alignment mirrors the two columns: on the left, level
    /// sits at the view's left edge and loot at its right edge; on the right, loot sits at the left
    /// edge and level at the right edge.
    /// </summary>
    private void _initSortCheck(SortCheckLabelWidget _checkSort, int side, int sortType, bool needAlign)
    {
      if (_checkSortLevel_1 == null)
      {
        Log.e("!!!");
        return;
      }
      Dictionary<int, SortCheckLabelWidget> sortMap = null;
      if (!_sortCheck.TryGetValue(side, out sortMap))
      {
        sortMap = new Dictionary<int, SortCheckLabelWidget>();
        _sortCheck.Add(side, sortMap);
      }

      if (sortMap.ContainsKey(sortType))
      {
        Log.e("Sort order already exist");
      }
      else
      {
        sortMap.Add(sortType, _checkSort);

        if (needAlign)
        {
          var scroll = side == SLOTS_LEFT ? _scrollViewLeft : _scrollViewRight;
          var xPos = 0f;
          SortCheckLabelWidget.Align align = SortCheckLabelWidget.Align.Center;

          if ((sortType == SORT_LEVEL && side == SLOTS_LEFT) || (sortType == SORT_LOOT && side == SLOTS_RIGHT))
          {
            xPos = scroll.Position.x;
            align = SortCheckLabelWidget.Align.Left;
          }
          else if ((sortType == SORT_LOOT && side == SLOTS_LEFT) || (sortType == SORT_LEVEL && side == SLOTS_RIGHT))
          {
            xPos = scroll.Position.x + scroll.Width;
            align = SortCheckLabelWidget.Align.Right;
          }

          _checkSort.alignToPosition(xPos, align);
        }

        // Copies of the arguments, captured by the press handler below.
        var slotsSide = side;
        var type = sortType;

        // A press on the descending label switches that key to ascending. A press on an ascending
        // or hidden label sorts descending, so choosing a new key always starts high to low.
        _checkSort.pressed += (btn) =>
        {
          var _check = _checkSort.status;
          _setSortDirection(slotsSide, type, _check == SortCheckLabelWidget.CheckStatus.Desc ? SORT_DIRECTION_ASC : SORT_DIRECTION_DESC);
        };
      }
    }

    /// <summary>
    /// Any side other than SLOTS_LEFT writes the right column's state. _sortMembers then rejects
    /// unknown sides before touching widgets.
    /// </summary>
    private void _setSortDirection(int slotsType, int type, int order)
    {
      if (slotsType == SLOTS_LEFT)
      {
        _sortTypeLeft = type;
        _sortOrderLeft = order;
      }
      else
      {
        _sortTypeRight = type;
        _sortOrderRight = order;
      }

      _sortMembers(slotsType, true);
    }

    /// <summary>
    /// Only the label of the active key shows a direction arrow. Every other label in the column is
    /// set to Hide.
    /// </summary>
    private void _setCheckSortState(int slotsType)
    {
      Dictionary<int, SortCheckLabelWidget> sortMap = null;
      if (!_sortCheck.TryGetValue(slotsType, out sortMap) || sortMap == null)
      {
        return;
      }

      int sortType = -1;
      int order = -1;

      if (slotsType == SLOTS_LEFT)
      {
        sortType = _sortTypeLeft;
        order = _sortOrderLeft;
      }
      else
      {
        sortType = _sortTypeRight;
        order = _sortOrderRight;
      }

      foreach (var pair in sortMap)
      {
        var checkLabel = pair.Value;
        var isActive = pair.Key == sortType;

        if (isActive)
        {
          checkLabel.status = order == SORT_DIRECTION_DESC ? SortCheckLabelWidget.CheckStatus.Desc : SortCheckLabelWidget.CheckStatus.Asc;
        }
        else
        {
          checkLabel.status = SortCheckLabelWidget.CheckStatus.Hide;
        }
      }
    }

    /// <summary>
    /// Unsubscribing stops the session's server-time event from calling _updateTime on a destroyed
    /// form.
    /// </summary>
    protected override void _OnDestroy()
    {
      base._OnDestroy();

      LogicSession.serverTimeEvent -= _updateTime;

      _sideMembers.Clear();

      _sortCheck.Clear();

      if (_portraits != null)
      {
        _portraits.Clear();
      }
    }

    /// <summary>
    /// The returned closure rebuilds the form from captured values and not from this instance. Sort
    /// state is restored before _initShow so the slots are first sorted with the saved settings,
    /// and the scroll position is set last, after _initWarInfo has measured the ranges and possibly
    /// scrolled to the hero.
    /// </summary>
    protected override History.RestoreAction Store()
    {
      var warId = _warId;

      var scrollPos = _scrollBarWidget.ScrollPos;

      var sortTypeLeft = _sortTypeLeft;
      var sortOrderLeft = _sortOrderLeft;
      var sortTypeRight = _sortTypeRight;
      var sortOrderRight = _sortOrderRight;

      return () =>
          {
            var form = Spawn();
            if (form != null)
            {
              form._initSortState(sortTypeLeft, sortOrderLeft, sortTypeRight, sortOrderRight);
              form._initShow(warId);
              form._scrollMembersToPos(scrollPos);
            }
            return true;
          };
    }

    /// <summary>
    /// Looks up the two buff items by name. Either may be null, and every user of the protos checks
    /// for that.
    /// </summary>
    private void _init()
    {
      _buffAttackItemProto = GameData.getItemProtoByName(BUFF_WAR_ATTACK);
      _buffDefendItemProto = GameData.getItemProtoByName(BUFF_WAR_DEFEND);

      _initFooter();
    }

    private void _initFooter()
    {
      _btnBuyAttack.Text = _getBuffPrice(_buffAttackItemProto);
      _activeAttackLabel.Text = _getBuffName(_buffAttackItemProto);

      _btnBuyDefense.Text = _getBuffPrice(_buffDefendItemProto);
      _activeDefenseLabel.Text = _getBuffName(_buffDefendItemProto);
    }

    private string _getBuffName(ItemProto proto)
    {
      if (proto == null)
      {
        return string.Empty;
      }

      return FormattedText.getBold(TextManager.Singleton.GetText(proto.name));
    }

    /// <summary>
    /// Button caption: the bold item name followed by its star price and the large star icon.
    /// </summary>
    private string _getBuffPrice(ItemProto proto)
    {
      if (proto == null)
      {
        return string.Empty;
      }

      return FormattedText.getBold(TextManager.Singleton.GetText(proto.name) + " " + proto.stars.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG));
    }

    private void _onShowRules(ButtonWidget button)
    {
      Spawn<RulesFormBase>(RulesFormBase.RulesFormType.War2.ToString());
    }

    private void _onBuySupportBuff(ButtonWidget button)
    {
      WarBuySupportForm.show(_warInfo, _portraits);
    }

    /// <summary>
    /// Buying needs enough stars on the client side. Otherwise the buy-stars message opens and no
    /// request is sent. The result comes back through the hero data, where _updateHero sees the
    /// buff change.
    /// </summary>
    private void _onDefenseBuff(ButtonWidget button)
    {
      if (_buffDefendItemProto != null)
      {
        if (GameData.hero.stars < _buffDefendItemProto.stars)
        {
          MessageForm.BuyStars(Strings.GetErrorTag(Logic.eErrors.UPDATE_NOT_ENOUGH_STARS));
        }
        else
        {
          var warBuy = new Logic.ProtocolModels.WarBuyRequestProtocolModel();
          warBuy.itemId = _buffDefendItemProto.id;
          GameCore.NetworkClient.SendQuery("war.buy", warBuy, true);
        }
      }
    }

    private void _onAttackBuff(ButtonWidget button)
    {
      if (_buffAttackItemProto != null)
      {
        if (GameData.hero.stars < _buffAttackItemProto.stars)
        {
          MessageForm.BuyStars(Strings.GetErrorTag(Logic.eErrors.UPDATE_NOT_ENOUGH_STARS));
        }
        else
        {
          var warBuy = new Logic.ProtocolModels.WarBuyRequestProtocolModel();
          warBuy.itemId = _buffAttackItemProto.id;
          GameCore.NetworkClient.SendQuery("war.buy", warBuy, true);
        }
      }
    }

    /// <summary>
    /// A manual refresh requests data, pushes the automatic poll 30 s later and locks the button
    /// for 5 s. _updateTime unlocks it.
    /// </summary>
    private void _onRefresh(ButtonWidget button)
    {
      _refreshData();
      _resetButtonRefresh();
    }

    private void _resetRefreshTime()
    {
      _refreshTime = GameCore.LogicSession.serverTimeL + REFRESH_TIME;
    }

    private void _resetButtonRefresh()
    {
      _refreshButtonTime = GameCore.LogicSession.serverTimeL + BUTTON_REFRESH_TIME;
      _btnRefresh.SetState(ButtonWidget.State.Disabled);
    }

    /// <summary>
    /// Requests without a response listener. The reply updates GameData, and an already bound
    /// WarInfoData reports changes through _updateWarEvent.
    /// </summary>
    private void _refreshData()
    {
      _requestDataFromServer(false);
      _resetRefreshTime();
    }

    /// <summary>
    /// update == false -> не перезаписываем _curstatus
    /// </summary>
    private void _requestDataFromServer(bool update)
    {
      // Sends the war.info query for the current war id.
      ClientMsg msg = GameCore.NetworkClient.SendQuery("war.info", new Logic.ProtocolModels.WarInfoRequestProtocolModel { warId = _warId }, true, 10);
      // Only the first load of an uncached war needs the response hook, because there is no bound
      // data object yet to listen to.
      if (update)
      {
        msg.addEventListener((Event evt) =>
        {
          _onWarInfoRequest();
          return true;
        });
      }
    }

    /// <summary>
    /// Reads the data the response stored in GameData. A war the hero is not in gets its poll timer
    /// armed from this moment.
    /// </summary>
    private void _onWarInfoRequest()
    {
      var warInfo = GameData.getWarInfoData(_warId);
      if (warInfo != null)
      {
        _initWarInfo(warInfo);
        if (!warInfo.isYourWar())
        {
          _resetRefreshTime();
        }
      }
    }

    /// <summary>
    /// A full rebuild happens only for a different data object. The same object, already listened
    /// to, just re-scrolls to the hero. The old listener is dropped before rebinding so events from
    /// the previous war stop reaching this form.
    /// </summary>
    private void _initWarInfo(WarInfoData warInfo)
    {
      if (warInfo != null && _warInfo != warInfo)
      {
        if (_warInfo != null)
        {
          RemoveDataToListen(_warInfo);
        }

        _warInfo = warInfo;
        _curStatus = -1;

        // Old slots lose their data listeners and their stacks are destroyed before new ones are
        // made. _initMembersSlots would otherwise hit an existing key in _sideMembers.
        foreach (var memberData in _sideMembers)
        {
          foreach (var memberSlot in memberData.Value)
          {
            memberSlot.RemoveDataListeners();
          }
        }
        _sideMembers.Clear();
        if (_scrollableStackLeft != null)
        {
          _scrollableStackLeft.Destroy();
          _scrollableStackLeft = null;
        }
        if (_scrollableStackRight != null)
        {
          _scrollableStackRight.Destroy();
          _scrollableStackRight = null;
        }

        List<GroupWarMemberData> leftMembers, rightMembers;

        if (_warInfo.isYourWar())
        {
          // Левая группа наша
          _leftGroupInfo = warInfo.yourGroup;
          leftMembers = warInfo.yourMembers;

          _rightGroupInfo = warInfo.otherGroup;
          rightMembers = warInfo.otherMembers;
        }
        else
        {
          _leftGroupInfo = warInfo.attackerInfo;
          leftMembers = warInfo.attackers;

          _rightGroupInfo = warInfo.defenderInfo;
          rightMembers = warInfo.defenders;
        }

        // Portraits must exist before the slots, because _initMemberSlot looks each one up in
        // _portraits.
        _initPortraits(leftMembers, rightMembers);

        _initMembersSlots(_scrollViewLeft, leftMembers, SLOTS_LEFT);
        _initMembersSlots(_scrollViewRight, rightMembers, SLOTS_RIGHT);

        _sortMembers(SLOTS_LEFT, false);
        _sortMembers(SLOTS_RIGHT, false);

        // Scroll ranges are measured only after both stacks are filled and sorted, since their
        // heights decide the ranges.
        _resetScroll();

        _updateTitles();
        _updateLeader(false);
        _updateBuffs();

        AddDataToListen(warInfo, _updateWarEvent);
      }
      _scrollToHeroCell();
    }

    /// <summary>
    /// The shared bar spans the longer column: with left range -300 and right range -100, the bar
    /// covers 0 to -300.
    /// </summary>
    private void _resetScroll()
    {
      if (_scrollBarWidget == null)
      {
        return;
      }
      _scrollRangeLeft = _scrollViewLeft.GetScrollRange();
      _scrollRangeRight = _scrollViewRight.GetScrollRange();
      _scrollBarWidget.SetRange(0, _scrollRangeRight.y < _scrollRangeLeft.y ? _scrollRangeRight.y : _scrollRangeLeft.y);
      _scrollMembersToPos(0);
    }

    private void _scrollMembersToPos(float scrollPos)
    {
      _scrollBarWidget.ScrollPos = scrollPos;
    }

    /// <summary>
    /// Each view follows the bar but stops at its own limit. With ranges -300 and -100, bar
    /// position -200 puts the left view at -200 and the right view at -100.
    /// </summary>
    private void _scrollMoved(ScrollBarWidget sc)
    {
      var scrollPos = sc.ScrollPos;
      if (_scrollViewLeft != null || _scrollViewRight != null)
      {
        _scrollViewLeft.SetScrollPos(new Geom2d.Vector(0, _scrollRangeLeft.y > scrollPos ? _scrollRangeLeft.y : scrollPos), false);
        _scrollViewRight.SetScrollPos(new Geom2d.Vector(0, _scrollRangeRight.y > scrollPos ? _scrollRangeRight.y : scrollPos), false);
      }
    }

    /// <summary>
    /// Handles a drag on either scroll view. The bar follows the dragged view, and the other view
    /// copies its position up to that view's own limit. Example with own range -300 and other range
    /// -100: position -200 puts the other view at -100. A position past the dragged view's own
    /// limit, such as -350, carries the excess of -50 onto the other view, which goes to -150.
    /// </summary>
    private void _scrollFormMoved(ScrollView scrollView)
    {
      var scrollPos = scrollView.GetScrollPos().y;
      _scrollBarWidget.SetPos(scrollPos, false);
      var scrollRange = scrollView == _scrollViewLeft ? _scrollRangeLeft : _scrollRangeRight;
      var opScrollRange = scrollView != _scrollViewLeft ? _scrollRangeLeft : _scrollRangeRight;
      var opScroll = scrollView != _scrollViewLeft ? _scrollViewLeft : _scrollViewRight;
      if (scrollPos < opScrollRange.y)
      {
        if (scrollPos < scrollRange.y)
        {
          var pos = scrollPos - scrollRange.y;
          var opScrollPos = pos < 0 ? opScrollRange.y + pos : scrollPos;
          opScroll.SetScrollPos(new Geom2d.Vector(0, opScrollPos), false);
        }
        else
        {
          opScroll.SetScrollPos(new Geom2d.Vector(0, opScrollRange.y), false);
        }
      }
      else
      {
        opScroll.SetScrollPos(new Geom2d.Vector(0, scrollPos), false);
      }
    }

    /// <summary>
    /// Centres the hero's slot in the left column, clamped to the scroll range. Example: range
    /// -600, stack height 1000, slot height 100 at y 500 gives (400 - 100) / 2 - 500 = -350, which
    /// lies inside [-600, 0]. Only the left stack is searched, so a hero listed on the right is not
    /// scrolled to.
    /// </summary>
    private void _scrollToHeroCell()
    {
      if (_warInfo == null || _scrollableStackLeft == null)
      {
        return;
      }

      var hero = _warInfo.getMemeber(GameData.hero.id);
      if (hero == null)
      {
        return;
      }

      GroupWarMemberSlotWidget memberSlot = null;
      foreach (var slot in _scrollableStackLeft.SelectChildrenByType<GroupWarMemberSlotWidget>())
      {
        if (slot.memberData == hero)
        {
          memberSlot = slot;
          break;
        }
      }

      if (memberSlot == null)
      {
        return;
      }

      var mempPos = memberSlot.Position.y;
      var minY = _scrollRangeLeft.y;
      var stackSize = _scrollableStackLeft.Size.Height;
      var maxY = stackSize + minY;
      var scrollPos = (maxY - memberSlot.Height) / 2 - mempPos;
      scrollPos = Math.Max(minY, Math.Min(0, scrollPos));
      _scrollMembersToPos(scrollPos);
    }

    /// <summary>
    /// Gathers the unit data of both sides into parallel lists and draws every portrait in one
    /// call. Right-side portraits are flipped to face the left column. The returned geometries are
    /// matched back to member ids by list index. A member without unit data gets no entry, and its
    /// slot is given a null portrait.
    /// </summary>
    private void _initPortraits(List<GroupWarMemberData> leftMembers, List<GroupWarMemberData> rightMembers)
    {
      if (_warInfo == null)
      {
        return;
      }
      _portraits = new Dictionary<int, GeometrySnapshot>();

      var ids = new List<int>();
      var units = new List<Units.UnitData>();
      var flips = new List<bool>();

      foreach (var d in leftMembers)
      {
        if (!_portraits.ContainsKey(d.id))
        {
          var unitData = HeroPortraitWidgetBase.GetUnitData(d);
          if (unitData != null)
          {
            ids.Add(d.id);
            units.Add(unitData);
            flips.Add(false);
          }
        }
      }



      foreach (var d in rightMembers)
      {
        if (!_portraits.ContainsKey(d.id))
        {
          var unitData = HeroPortraitWidgetBase.GetUnitData(d);
          if (unitData != null)
          {
            ids.Add(d.id);
            units.Add(unitData);
            flips.Add(true);
          }
        }
      }

      var geometries = HeroPortraitHelper.DrawHeroPortraits(HeroPortraitWidget.portraitSize, units, flips);
      for (int i = 0; i < ids.Count; ++i)
      {
        _portraits.Add(ids[i], geometries[i]);
      }
    }

    /// <summary>
    /// An empty or null list leaves the column without slots or stack, and later sorting and
    /// scrolling skip it.
    /// </summary>
    private void _initMembersSlots(ScrollView scrollView, List<Logic.GroupWarMemberData> membersData, int side)
    {
      if (scrollView == null || membersData == null || membersData.Count == 0)
      {
        return;
      }

      UpdateView(true);

      var slots = new List<GroupWarMemberSlotWidget>();
      // Dictionary.Add throws if a side is already present. An empty or null member list adds no
      // entry, and _sortMembers then finds no slots for that side.
      _sideMembers.Add(side, slots);

      for (int i = 0; i < membersData.Count; ++i)
      {
        // The spawn argument picks the left or right slot layout.
        var slot = Widget.Spawn<GroupWarMemberSlotWidget>(side == SLOTS_LEFT ? "Left" : "Right");
        slots.Add(slot);
        _initMemberSlot(slot, membersData[i], side);
      }

      var stackWidget = Spawn<StackWidget>();

      if (side == SLOTS_LEFT)
      {
        _scrollViewLeft = scrollView;
        _scrollableStackLeft = stackWidget;
      }
      else
      {
        _scrollViewRight = scrollView;
        _scrollableStackRight = stackWidget;
      }

      // A vertical stack with 2 units of spacing that resizes to its content, so its height gives
      // the scroll range. Only vertical scrolling is allowed.
      stackWidget.Axis = StackWidget.StackAxis.Y;
      stackWidget.Spacing = 2;
      stackWidget.AutoResize = true;
      // Subscribes the shared drag handler so a drag on this view keeps the bar and the other
      // column in step.
      scrollView.moved += _scrollFormMoved;
      scrollView.Rect = scrollView.Rect;
      scrollView.EnableScrollAxis(false, true);

      stackWidget.AttachTo(scrollView);
    }

    private void _initMemberSlot(GroupWarMemberSlotWidget slot, GroupWarMemberData member, int side)
    {
      if (slot == null || member == null)
      {
        return;
      }

      slot.initSlotsType(side);
      GeometrySnapshot portrait = null;
      // The error is logged only when a portrait map exists but has no entry for this member. The
      // slot still gets initialised, with a null portrait.
      if (_portraits != null && !_portraits.TryGetValue(member.id, out portrait))
      {
        Log.e("Hero portrait not inited: " + member.name);
      }

      slot.initMemberData(member, _warInfo, true);
      slot.setPortrait(portrait, true);
    }

    /// <summary>
    /// The sort labels are updated first, even when the column has no slots. Sorting detaches every
    /// slot and re-attaches them in order, widening the stack to the widest slot. OrderBy and
    /// OrderByDescending are stable, so equal values keep creation order.
    /// </summary>
    private void _sortMembers(int slotsType, bool tween)
    {
      if (slotsType != SLOTS_LEFT && slotsType != SLOTS_RIGHT)
      {
        return;
      }
      _setCheckSortState(slotsType);

      List<GroupWarMemberSlotWidget> slots;
      _sideMembers.TryGetValue(slotsType, out slots);
      ScrollView scrollView = (slotsType == SLOTS_LEFT) ? _scrollViewLeft : _scrollViewRight;
      StackWidget stackWidget = (slotsType == SLOTS_LEFT) ? _scrollableStackLeft : _scrollableStackRight;

      if (slots != null && stackWidget != null)
      {
        int sortType = -1;
        int order = -1;

        if (slotsType == SLOTS_LEFT)
        {
          sortType = _sortTypeLeft;
          order = _sortOrderLeft;
        }
        else
        {
          sortType = _sortTypeRight;
          order = _sortOrderRight;
        }

        IEnumerable<GroupWarMemberSlotWidget> sortedSlots;
        if (order == SORT_DIRECTION_ASC)
        {
          var order2 = slots.OrderBy((slot) =>
          {
            return _slotsOrder(slot, sortType);
          });
          sortedSlots = order2;
        }
        else
        {
          var orderByDescending = slots.OrderByDescending((slot) =>
          {
            return _slotsOrder(slot, sortType);
          });
          sortedSlots = orderByDescending;
        }

        stackWidget.DetachChilds();

        foreach (var slot in sortedSlots)
        {
          slot.AttachTo(stackWidget);
          stackWidget.Width = Math.Max(stackWidget.Width, slot.Width);
        }

        stackWidget.UpdateView(true);
        scrollView.UpdateView(true);
      }
    }

    /// <summary>
    /// Null members and unknown keys rank as 0, so they tie with each other and sit with members
    /// whose value is 0.
    /// </summary>
    private int _slotsOrder(GroupWarMemberSlotWidget slot, int sortType)
    {
      var member = slot.memberData;
      if (member == null || sortType < 0)
      {
        return 0;
      }

      switch (sortType)
      {
        case SORT_LEVEL:
          return member.lvl;

        case SORT_COINS:
          return member.coins;

        case SORT_LOOT:
          return member.loot;

        default:
          return 0;
      }
    }

    private void _updateTitles()
    {
      _titleLeft.init(_leftGroupInfo);
      _titleRight.init(_rightGroupInfo);
    }

    /// <summary>
    /// The side with more coins leads. On a tie, the left side leads only when it is the defender
    /// data object, so ties go to the defenders in spectator view.
    /// </summary>
    private void _updateLeader(bool tween)
    {
      var leftCoins = _leftGroupInfo.coins;
      var rightCoins = _rightGroupInfo.coins;

      if (leftCoins > rightCoins)
      {
        _isLeaderLeft = true;
      }
      else if (rightCoins > leftCoins)
      {
        _isLeaderLeft = false;
      }
      else
      {
        _isLeaderLeft = _leftGroupInfo == _warInfo.defenderInfo;
      }

      // The flag passed to both titles is true while the war status is STARTED.
      var finished = _warInfo.status == (int)WarInfoData.FightStatus.STARTED;
      _titleLeft.setLeader(_isLeaderLeft, finished);
      _titleRight.setLeader(!_isLeaderLeft, finished);
    }

    /// <summary>
    /// Handler registered with AddDataToListen for the bound WarInfoData.
    /// </summary>
    private bool _updateWarEvent(Event evt)
    {
      var warInfo = evt.owner as WarInfoData;

      _updateWar(warInfo);

      return false;
    }

    /// <summary>
    /// Buffs are rechecked only when the hero reports the flagged change and has buff data.
    /// </summary>
    protected override void _updateHero(HeroData hero)
    {
      base._updateHero(hero);

      if (hero != null && hero.isInited())
      {
        if (hero.buffs != null && hero.isChanged(4))
        {
          _updateBuffs();
        }
      }
    }

    /// <summary>
    /// Point bars update on every event. Footer and slot status are redrawn only when the status
    /// value differs from the last one applied.
    /// </summary>
    private void _updateWar(WarInfoData warInfo)
    {
      if (warInfo == null)
      {
        return;
      }

      _titleLeft.setWarPointsValue(_leftGroupInfo.coins, _leftGroupInfo.coinsMax);
      _titleRight.setWarPointsValue(_rightGroupInfo.coins, _rightGroupInfo.coinsMax);

      if (_curStatus != warInfo.status)
      {
        _updateStatus();
        _curStatus = warInfo.status;
      }

      _updateLeader(true);
    }

    /// <summary>
    /// Re-sorts both columns with their current settings after a fight, because coins and loot may
    /// have changed.
    /// </summary>
    public void updateFight(GroupWarMemberData attackerMember, GroupWarMemberData defenderMember)
    {
      _sortMembers(SLOTS_LEFT, true);
      _sortMembers(SLOTS_RIGHT, true);
    }

    /// <summary>
    /// Every slot refreshes its status first. The footer then shows elapsed time and own or other
    /// controls while the war runs, or the winner link and time since the end when it is over. A
    /// missing winner shows the unknown-result text.
    /// </summary>
    private void _updateStatus()
    {
      if (_warInfo == null && _waitToStartBattle)
      {
        return;
      }

      foreach (var memberData in _sideMembers)
      {
        foreach (var memberSlot in memberData.Value)
        {
          memberSlot.updateStatus();
        }
      }

      var curTime = GameCore.LogicSession.serverTimeL;

      var footerState = FOOTER_STATE_RESULT;
      if (_warInfo.status == (int)WarInfoData.FightStatus.STARTED)
      {
        if (_warInfo.isYourWar())
        {
          footerState = FOOTER_STATE_HERO_GROUP;
        }
        else
        {
          footerState = FOOTER_STATE_OTHER_GROUP;
        }

        // The war start and end times are in seconds and the server clock is in milliseconds, so
        // they are multiplied by 1000 in long (a Unix time in ms overflows an int) before the
        // difference is taken. For example, start 1000 at server time 1,060,000 ms gives 60,000 ms
        // elapsed.
        long time = (curTime - (long)_warInfo.start * 1000);
        _warTimeLabel.Text = TextManager.Singleton.ParseAndFormat("WAR_START_TIME_TEXT", TextHelper.MakeTimeDiff(Utils.truncateTime(time)));
      }
      else
      {
        var winnerGroup = _warInfo.getWinnerGroup();
        if (winnerGroup != null)
        {
          var emblem = FormattedText.createGroupEmblemTag(winnerGroup.emblem, EMBLEM_SIZE, true);
          var link = emblem + " " + Strings.BuildGroupLink(winnerGroup.name, winnerGroup.id);
          _resultsLabel.Text = TextManager.Singleton.ParseAndFormat("WAR_FINISHED_RESULT_TEXT", link);
        }
        else
        {
          _resultsLabel.TextId = "WAR_FINISHED_RESULT_UNKNOWN";
        }

        long time = (curTime - (long)_warInfo.end * 1000);
        _warTimeLabel.Text = TextManager.Singleton.ParseAndFormat("WAR_FINISHED_TIME_TEXT", TextHelper.MakeTimeDiff(Utils.truncateTime(time)));
      }

      _footer.Switch(footerState);
    }

    /// <summary>
    /// Buy buttons and active-buff panels are exclusive: a running buff hides its buy button.
    /// Outside a running war the hero is in, the widgets keep their previous visibility.
    /// </summary>
    private void _updateBuffs()
    {
      if (_warInfo == null || _warInfo.status != (int)WarInfoData.FightStatus.STARTED || !_warInfo.isYourWar())
      {
        return;
      }

      if (_buffAttackItemProto != null)
      {
        var attackBuff = GameData.hero.checkBuff(_buffAttackItemProto.id);
        _btnBuyAttack.Visible = attackBuff == null;
        _attackBuffInfo.Visible = attackBuff != null;
      }

      if (_buffDefendItemProto != null)
      {
        var defendBuff = GameData.hero.checkBuff(_buffDefendItemProto.id);
        _btnBuyDefense.Visible = defendBuff == null;
        _defenseBuffInfo.Visible = defendBuff != null;
      }
    }

    /// <summary>
    /// Runs on every server-time tick, only while the war is running and no battle start is
    /// pending. The hero's own war updates buff timers and slot timers. A watched war uses the tick
    /// for polling and for unlocking the refresh button.
    /// </summary>
    private void _updateTime(DateTime serverTime)
    {
      if (_warInfo == null || _warInfo.status != (int)WarInfoData.FightStatus.STARTED || _waitToStartBattle)
      {
        return;
      }

      var curTime = GameCore.LogicSession.serverTimeL;

      bool isSafe = true;
      // The end time is in seconds and the server clock in milliseconds, scaled in long (a Unix
      // time in ms overflows an int). A war already past its end is clamped to zero so the
      // countdown never shows a negative time.
      long diff = (long)_warInfo.end * 1000 - curTime;
      if (diff < 0)
      {
        diff = 0;
      }
      _warTimeLabel.Text = TextManager.Singleton.ParseAndFormat("WAR_WILL_FINISH_TIME_TEXT", TextHelper.MakeTimeDiff(Utils.truncateTime(diff)));

      if (_warInfo.isYourWar())
      {
        NotificationData.checkBuffs(_heroData, curTime);

        if (_buffAttackItemProto != null)
        {
          var attackBuff = GameData.hero.checkBuff(_buffAttackItemProto.id);
          if (attackBuff != null)
          {
            // Buff expiry is in seconds like the war times, scaled in long the same way. The timer
            // counts as safe only while more than a minute remains, so the last 60 seconds are
            // drawn differently.
            diff = (long)attackBuff.tm * 1000 - curTime;
            isSafe = diff > 60 * 1000;
            _activeAttackTimer.Text = TextHelper.MakeTimeDiff(Utils.truncateTime(diff), true, isSafe);
          }
        }

        if (_buffDefendItemProto != null)
        {
          var defendBuff = GameData.hero.checkBuff(_buffDefendItemProto.id);
          if (defendBuff != null)
          {
            diff = (long)defendBuff.tm * 1000 - curTime;
            isSafe = diff > 60 * 1000;
            _activeDefenseTimer.Text = TextHelper.MakeTimeDiff(Utils.truncateTime(diff), true, isSafe);
          }
        }

        foreach (var memberData in _sideMembers)
        {
          foreach (var memberSlot in memberData.Value)
          {
            memberSlot.updateTime(true);
          }
        }
      }
      else
      {
        // Example: a refresh at T ms polls again after T + 30000 and unlocks the button after T +
        // 5000, on the first tick past each time.
        if (curTime > _refreshTime)
        {
          _refreshData();
        }
        if (curTime > _refreshButtonTime)
        {
          _btnRefresh.SetState(ButtonWidget.State.Normal);
        }
      }
    }

    /// <summary>
    /// Once set, _updateTime stops updating labels and timers on this form.
    /// </summary>
    public void waitToStartBattle()
    {
      _waitToStartBattle = true;
    }

    /// <summary>
    /// Slot listeners belong to the slots, so they are removed explicitly along with the form's own
    /// listeners.
    /// </summary>
    public override void RemoveDataListeners()
    {
      base.RemoveDataListeners();

      foreach (var memberData in _sideMembers)
      {
        foreach (var memberSlot in memberData.Value)
        {
          memberSlot.RemoveDataListeners();
        }
      }
    }
  }
}
