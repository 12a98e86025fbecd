/*
 * One milestone in the invite reward row, showing the required friend count, the reward icon and
 * amount, a progress bar, a tick and a claim effect. SetReward picks the icon: the item's icon for
 * ITEM rewards, otherwise a currency icon by type with itemsCount on its label. Tapping shows the
 * item hint or the matching currency hint. InviteFriendsForm sets the count, reward, progress and
 * tick from outside.
 */
using Logic.ProtocolModels;
using static GameCore;
using Logic;
using static Logic.EventDispatcher;
using Gui;

namespace Gui
{
  [TypeName("invite_progress")]
  public class InviteFriendsProgressWidget : AnchorWidget
  {

    [BindWidget("yellow_progress")]
    private ProgressWidget _progress;

    /// <summary>
    /// Image id read from the proto attribute and applied to the progress bar on construction.
    /// </summary>
    [BindAttribute("progress_image")]
    private string _progressImageId = string.Empty;

    [BindWidget("ok_image")]
    private ImageWidget _okImage;

    [BindWidget("item_reward")]
    private ImageWidget _itemReward;

    [BindWidget("label_amount")]
    private TextWidget _labelAmount;

    [BindWidget("effect")]
    private AchievementRewardEffectWidget _rewardEffect;

    [BindWidget("label_count")]
    private TextWidget _labelCount;

    [BindWidget("touch_hint_area")]
    private TouchAreaWidget _touchArea;

    /// <summary>
    /// Milestone friend count; InviteFriendsForm matches claim responses against it.
    /// </summary>
    private int _count;
    
    /// <summary>
    /// Set only for ITEM rewards; when it is non-null, taps open the item hint.
    /// </summary>
    private ItemProto _item;

    private RewardForInviteData.RewardType _rewardType;

    public InviteFriendsProgressWidget()
    {
    }

    protected override void _ConstructHierarchy()
    {
      base._ConstructHierarchy();
      ApplyProto("InviteFriends/InviteFriendsProgressWidget");
    }

    protected override void _OnConstructed()
    {
      base._OnConstructed();
      _progress.ImageId = _progressImageId;
      _touchArea.tapped += _OnTouchAreaTapped;
      // The label shows 0 until the form sets the real count.
      SetCount(0);
    }

    private void _OnTouchAreaTapped(TouchAreaWidget w)
    {
      if (_item != null)
      {
        var hintParams = new HintParams();
        hintParams.SetParam("noPrice", true);
        ItemHintForm.Show(_item, null, hintParams).SetHintedPos(w.LastTouchPos);
        return;
      }
      
      // Reward types not listed show no hint.
      switch (_rewardType)
      {
        case RewardForInviteData.RewardType.MONEY:
          HintHelper._moneyHintForm(w);
      break;
      case RewardForInviteData.RewardType.REAL:
          HintHelper._rubinHintForm(w);
      break;
      case RewardForInviteData.RewardType.STAR:
          HintHelper._starsHintForm(w);
      break;
      }
    }

    private void _placeImage(Graphics.Image iconImage)
    {
      if (iconImage != null)
      {
        _itemReward.Image = iconImage;
        // Non-HD screens double the frame size. A null image leaves the widget unchanged.
        _itemReward.Size = iconImage.FrameSize * (GuiScreenInfo.IsHd() ? 1.0f : 2.0f);
        _itemReward.Visible = true;
      }

    }

    public int GetCount()
    {
      return _count;
    }

    public void SetCount(int count)
    {
      _count = count;
      // label_amount shows the milestone count; label_count shows the reward quantity.
      _labelAmount.Text = count.ToString();
    }

    public void SetReward(RewardForInviteData data)
    {

      _rewardType = (RewardForInviteData.RewardType)data.rewardType;
      if (_rewardType == RewardForInviteData.RewardType.ITEM)
      {
        _item = data.GetItemProto();
      }
      
      // An ITEM reward whose proto lookup returns null falls into the currency branch, where no
      // case matches.
      if (_item != null)
      {
        _setItemIcon(GameRender.GetItemIconTag(_item.resId));
      }
      else
      {
        string iconPath = string.Empty;
        switch (_rewardType)
        {
          case RewardForInviteData.RewardType.MONEY:
              iconPath = GameRender.GetCurrencyIconPath(GameRender.CurrencyType.MONEY, GameRender.IconSize.HUGE);
            break;
          case RewardForInviteData.RewardType.REAL:
              iconPath = GameRender.GetCurrencyIconPath(GameRender.CurrencyType.RUBY, GameRender.IconSize.HUGE);
            break;
          case RewardForInviteData.RewardType.STAR:
              iconPath = GameRender.GetCurrencyIconPath(GameRender.CurrencyType.STARS, GameRender.IconSize.HUGE);
            break;
        }
        _setItemIcon(iconPath);
        _labelCount.Text = data.itemsCount.ToString();
      }
    }

    private void _setItemIcon(string iconId)
    {
          var iconImage = ResourceManager.Singleton.GetImage(iconId);
          _placeImage(iconImage);
    }

    /// <summary>
    /// The form passes fractions from 0 to 1.
    /// </summary>
    public void SetProgress(float progress)
    {
      _progress.Value = progress;
    }

    public void SetOkLabel(bool visible)
    {
      _okImage.Visible = visible;
    }
    public void ShowAnim()
    {
      _rewardEffect.StartFork();
    }
  }
}
