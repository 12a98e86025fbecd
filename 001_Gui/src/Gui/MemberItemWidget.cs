/*
 * Shows one member row in a scrollable group member list from MemberItemData, which holds the
 * member, its group and its place. Init subscribes to the member's GroupMemberChange event and
 * redraws through _update; Clear, also run on destroy, unsubscribes. Taps on the title, rating and
 * bonus areas spawn hints built from the group's titles, ranks and region bonuses. A tap on the
 * row raises selection only when the viewer may manage that member, and the edit button then opens
 * EditRankForm.
 */
using Common;
using static GameCore;
using Logic;
using Logic.Group;
using System.Collections.Generic;
using Gui;
using UnityEngine;

namespace  Gui
{
  public class MemberItemWidget : ScrollableItemWidget
  {
    [BindWidget("image_bg")]
    private ImageWidget _imgBg;

    [BindWidget("label_place")]
    private TextWidget _lblPlace;

    [BindWidget("label_name")]
    private HintedTextWidget _lblName;

    [BindWidget("image_vip")]
    private ImageWidget _imgVip;

    [BindWidget("image_title")]
    private ImageWidget _imgTitle;

    [BindWidget("touch_title")]
    private TouchAreaWidget _touchAreaTitle;

    [BindWidget("label_position")]
    private TextWidget _lblPosition;

    [BindWidget("label_level")]
    private TextWidget _lblLevel;

    [BindWidget("label_rating")]
    private TextWidget _lblRating;

    [BindWidget("touch_rating")]
    private TouchAreaWidget _touchAreaRating;

    [BindWidget("label_influence")]
    private TextWidget _lblInfluence;

    [BindWidget("touch_bonus")]
    private TouchAreaWidget _touchAreaBonus;

    [BindWidget("label_status")]
    private TextWidget _lblStatus;

    [BindWidget("touch_area")]
    private TouchAreaWidget _touchArea;

    [BindWidget("button_edit")]
    private ButtonWidget _btnEdit;

    [BindWidget("bonus_stack")]
    private StackWidget _bonusStack;

    // ------------------------------------------------------------

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("Group/MemberItemWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();

      _touchArea.tapped += _touchArea_tapped;
      _btnEdit.pressed += _btnEdit_pressed;
      _touchAreaBonus.tapped += (TouchAreaWidget w) =>
      {
        MemberItemData data = _data as MemberItemData;
        // The bonus hint appears only when the member has at least one bonus.
        if (data != null && data.data != null && data.data.bonuses != null && data.data.bonuses.Count > 0)
        {
          GroupMapBonusHint hint = Widget.Spawn<GroupMapBonusHint>();
          hint.SetHintedPos(w.LastTouchPos);
          hint.Init(data.data.bonuses);
        }
      };

      _touchAreaTitle.tapped += (TouchAreaWidget w) =>
      {
        MemberItemData data = _data as MemberItemData;
        if (data != null && data.data != null)
        {
          // если текущий герой, то текст с полной инфо
          bool isThisHero = data.data.id == GameData.hero.id;
          GroupTitleData currentTitle = data.group.titles.Find(t =>
          {
            return t.id == data.data.tid;
          });
          GroupTitleData nextTitle = data.group.titles.Find(t =>
          {
            return t.id == data.data.tid + 1;
          });

          if (currentTitle != null)
          {

            // A title counts as active only for a member with no assigned rank (rid 0) who is not
            // the leader.
            bool isLinkActive = data.data.rid == 0 && data.data.id != data.group.ldrId;
            CommonHintForm titleHint = Spawn<CommonHintForm>();
            titleHint.SetHintedPos(w.LastTouchPos);
            titleHint.addText((isThisHero ? TextManager.Singleton.ParseAndFormat("GROUP_MY_RANK_HINT", data.titleName(), nextTitle != null ? data.group.mer + "/" + nextTitle.merit : TextManager.Singleton.GetText("GROUP_MY_RANK_MAX"), currentTitle.getPolicyString()) 
                                                       : TextManager.Singleton.ParseAndFormat("GROUP_RANK_HINT", data.titleName(), currentTitle.getPolicyString())) + "<br>" + TextManager.Singleton.GetText(isLinkActive ? "GROUP_RANK_ACTIVE" : "GROUP_RANK_INACTIVE"),
                              Graphics.HorzAlign.Left, Color.black);
          }
        }
      };

      _touchAreaRating.tapped += (TouchAreaWidget w) =>
      {
        MemberItemData data = _data as MemberItemData;
        if (data != null && data.data != null)
        {
          // Members with a rank get the rank hint, and others except the leader get the title
          // hint. Tapping the leader's rating shows nothing.
          if (data.data.rid > 0)
          {
            GroupRankData rank = data.group.ranks.Find(r =>
            {
              return r.id == data.data.rid;
            });

            if (rank != null)
            {
              CommonHintForm rankHint = Spawn<CommonHintForm>();
              rankHint.SetHintedPos(w.LastTouchPos);
              rankHint.addText(TextManager.Singleton.ParseAndFormat("GROUP_TITLE_HINT", data.rankName(), rank.getPolicyString()),
                               Graphics.HorzAlign.Left, Color.black);
            }
          }
          else if (data.data.id != data.group.ldrId)
          {
            GroupTitleData title = data.group.titles.Find(t =>
            {
              return t.id == data.data.tid;
            });

            if (title != null)
            {
              CommonHintForm titleHint = Spawn<CommonHintForm>();
              titleHint.SetHintedPos(w.LastTouchPos);
              titleHint.addText(TextManager.Singleton.ParseAndFormat("GROUP_RANK_HINT", data.titleName(), title.getPolicyString()),
                                Graphics.HorzAlign.Left, Color.black);
            }
          }
        }
      };
    }

    protected override void _OnDestroy()
    {
      Clear();
      base._OnDestroy();
    }

    private void _touchArea_tapped(TouchAreaWidget area)
    {
      MemberItemData data = _data as MemberItemData;
      // Selection needs the viewer to be in this group and the member to be neither the leader nor
      // the viewer. The group policy must allow removing members or assigning ranks, or the viewer
      // must be the leader.
      if (data != null && Logic.GameData.hero.grId == data.group.id && data.data.id != data.group.ldrId
        && data.data.id != Logic.GameData.hero.id)
      {
        if (data.group.policy.memDel == true || data.group.policy.rankAssign == true || GameData.hero.id == data.group.ldrId)
        {
          raiseSelectedEvent();
        }
      }
    }

    private void _btnEdit_pressed(ButtonWidget button)
    {
      MemberItemData data = _data as MemberItemData;
      if (data != null)
      {
        // The title part of the edit form is shown only when the leader edits someone else.
        bool titleVisible = GameData.hero.id == data.group.ldrId && data.data.id != data.group.ldrId;

        EditRankForm.Show(data.data.id, data.group.policy, titleVisible);
      }
    }
    
    // ------------------------------------------------------------
    public override void Clear()
    {
      MemberItemData data = _data as MemberItemData;
      if (data != null && data.data != null)
      {
        // Removes the listener added in Init, reading _data before base.Clear runs.
        data.data.removeEventListener(GameEvent.GroupMemberChange, _onMemberChange);
      }
      base.Clear();
    }

    // ------------------------------------------------------------
    // scroll object
    // ------------------------------------------------------------
    public override void Init(ScrollableItemData data, bool fullShow)
    {
      base.Init(data, fullShow);
      MemberItemData memberItemData = _data as MemberItemData;
      // Only items that carry member data are subscribed and drawn.
      if (memberItemData != null && memberItemData.data != null)
      {
        memberItemData.data.addEventListener(GameEvent.GroupMemberChange, _onMemberChange);
        _update();
      }
    }

    // ------------------------------------------------------------
    public override void OnSelect()
    {
      MemberItemData memberItem = _data as MemberItemData;
      if (memberItem != null)
      {
        _btnEdit.Visible = memberItem.isSelected();
      }
    }
    

    // ------------------------------------------------------------
    private bool _onMemberChange(Logic.Event evnt)
    {
      _update();
      return false;
    }

    // ------------------------------------------------------------
    private void _update()
    {
      MemberItemData data = _data as MemberItemData;
      if (data != null && data.data != null)
      {
        // Alternates the background: place 1 uses frame 0, place 2 uses frame 1.
        _imgBg.ImageFrame = (uint)((data.place + 1) % 2);
        _lblPlace.Text = data.place.ToString();
        _lblName.Text = Strings.BuildHeroLink(data.data.n, data.data.id, data.data.c);
        _btnEdit.Visible = data.isSelected();
        // The member's title id is used directly as the frame of the title image.
        _imgTitle.ImageFrame = (uint)data.data.tid;
        _imgVip.Visible = data.data.vip;
        _lblPosition.Text = TextHelper.truncateTextToWidth(data.rankName(), (int)_lblPosition.Width, _lblPosition);
        _lblLevel.Text = data.data.l.ToString();
        _lblRating.Text = data.data.rate.ToString();
        _lblInfluence.Text = data.data.inf.ToString();
        if (data.data.status != null)
        {
          _updateStatus(data.data.status);
        }

        _updateBonuses(data.data.bonuses);
      }
    }

    // ------------------------------------------------------------
    private void _updateBonuses(List<RegionBonusData> bonuses)
    {
      // Old icons are destroyed first, so repeated updates do not pile them up.
      _bonusStack.DestroyChilds();
      if (bonuses != null)
      {
        for (int i = 0; i < bonuses.Count; ++i)
        {
          var image = Widget.Spawn<ImageWidget>();
          image.ImageId = GameRender.GROUP_BONUS_IMAGE;
          image.ImageRows = 3;
          // A bonus place of 1 uses frame 0 of the three-row bonus image.
          image.ImageFrame = (uint)(bonuses[i].place - 1);
          image.AttachTo(_bonusStack);
          image.Size = GameRender.GROUP_BONUS_IMAGE_SIZE;
        }
      }
    }

    // ------------------------------------------------------------
    private void _updateStatus(OnlineStatus status)
    {
      MemberItemData item = _data as MemberItemData;
      if (item != null)
      {
        GroupMemberData memberData = item.data;
        if (status != null && memberData != null)
        {
          // Shows online if the member is online, otherwise the time since they went offline when
          // the status is valid, and a dash when it is unknown.
          if (status.isOnline())
          {
            _lblStatus.Text = TextManager.Singleton.GetText("LABEL_ONLINE");
          }
          else if (status.isValid())
          {
            //  Offline
            _lblStatus.Text = TextHelper.formatTimeAgo(status.getOfflineTime());
          }
          else
          {
            //  Unknown state
            _lblStatus.Text = "-";
          }
        }
      }
    }

  }

  /// <summary>
  /// Holds one member together with its group; place is the row position that the widget uses for
  /// the place label and the background parity.
  /// </summary>
  public class MemberItemData : ScrollableItemData
  {
    public GroupMemberData data;
    public GroupData group;
    public int place = 0;

    // ------------------------------------------------------------
    public MemberItemData(GroupMemberData data, GroupData group)
    {
      this.data = data;
      this.group = group;
    }

    public string titleName()
    {
      return GroupTitleData.getTitleName(data.tid);
    }

    // ------------------------------------------------------------
    public string rankName()
    {
      // The order of checks matters: the leader always shows the leader text, a member without a
      // rank shows their title name, and otherwise the rank is looked up by id. An unknown rank or
      // missing data gives an empty string.
      if (data != null && group != null)
      {
        if (data.id == group.ldrId)
        {
          return TextManager.Singleton.GetText("GROUP_LEADER");
        }
        if (data.rid == 0)
        {
          return titleName();
        }
        if (group.ranks != null)
        {
          foreach (GroupRankData rank in group.ranks)
          {
            if (data.rid == rank.id)
            {
              return rank.name;
            }
          }
        }
      }
      return string.Empty;
    }

    public int offlineTime()
    {
      // Returns the status's online value, or -1 when there is no member or status.
      if (data != null && data.status != null)
      {
        return data.status.online;
      }
      else
      {
        return -1;
      }
    }

    public void updateStatus(OnlineStatus status)
    {
      // A null status is ignored, so it never wipes an existing one.
      if (status != null && data != null)
      {
        data.status = status;
      }
    }
  }
}
