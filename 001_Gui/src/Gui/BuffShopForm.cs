/*
 * Dialog that lists buffs for sale and shows the hero's intoxication and every active buff. On
 * construction it registers a club.list handler and sends a club.list query with type 3. When the
 * reply is dispatched, _OnListUpdate fills the list from GameData.buffShopData, sorted by price,
 * and refreshes the toxicity readout. Hero updates go through _updateHero, which refreshes the
 * slot states, buff icons and toxicity. The form also manages a task-quest button for its screen
 * name, and on teardown it fires a statistics event and drops its network handlers.
 */
using System.Collections.Generic;
using Common;
using static GameCore;
using Gui.TaskQuests;
using Logic;
using Logic.ProtocolModels;
using Statistics;
using UnityEngine;

namespace Gui
{
   public sealed class BuffShopForm : DialogForm, QuestAvatarFormInterface
   {
      /// <summary>
      /// Screen name that QuestManager uses to decide which task-quest buttons belong to this form.
      /// </summary>
      public static readonly string SCREEN_STIMULATOR_SHOP_WND = "StimulatorShopWnd";

      [BindWidget("button_close")]
      private ButtonWidget _closeButton;
      [BindWidget("slots")]
      private BuffShopList _itemsList;
      [BindWidget("label_toxic_start")]
      private TextWidget _lblImmunity;
      [BindWidget("image_immunity")]
      private ImageWidget _imageImmunity;
      [BindWidget("image_immunity_hearbeat")]
      private ImageWidget _imageImmunityHeartBeat;
      [BindWidget("widget_buffs_images")]
      private GridWidget _iconsGrid;
      [BindWidget("label_toxic_value")]
      private TextWidget _lblImmVal;

      [BindWidget("immunity_touch")]
      private TouchAreaWidget _immunityTouch;

       [BindWidget("qbutton_q19")]
      private Widget _questButton;
       /// <summary>
       /// Starts null; QuestManager.addTaskQuestButton fills it through a ref argument, and it is
       /// passed as is to the other QuestManager calls.
       /// </summary>
       private List<QuestButtonWidget> _questsPlaces;

      public static readonly string STATISTICS_SHOP_NAME = "Buff";
      /// <summary>
      /// The shop grid keeps at least five columns, so fewer buffs leave spare cells in one row;
      /// more than five buffs widen the grid to one column per buff.
      /// </summary>
      private int BUFF_GRID_COLS_MIN = 5;

      public BuffShopForm()
      {
      }

      protected override void _ConstructHierarchy()
      {
         base._ConstructHierarchy();
         ApplyProto("BuffShopForm");
      }

      protected override void _OnConstructed()
      {
         base._OnConstructed();

         _subscribeOnButtonEvents();

         _immunityTouch.tapped += (a) => _HandleImmunityLongHold();

         // The handler is registered before the query is sent, so it is in place when the reply is
         // dispatched; _OnDestroy removes it.
         NetworkEventDispatcher.instance.registerCommandUpdateHandler("club.list", this, _OnListUpdate);
         NetworkClient.SendQuery("club.list", new ClubListRequestProtocolModel{type = 3});

         // Called with null because the argument is not used; it creates or refreshes this
         // screen's quest button.
         showQuestAvatar(null);
      }

      protected override void _OnDestroyed()
      {
         base._OnDestroyed();
         // Clears the notification stored under the daylyxp key once the form is gone.
         GameData.notificationData.clearNotification("daylyxp");
      }

      private void _HandleImmunityLongHold()
      {
         HintHelper.showImmunityHint(_immunityTouch, null, GameData.heroParamsHints);
      }

      private void _subscribeOnButtonEvents()
      {
         _closeButton.pressed += _OnButtonEvent;
      }

      private void _OnButtonEvent(ButtonWidget button)
      {
         if (button == _closeButton)
         {
            Destroy();
         }
      }

      protected override void _OnDestroy()
      {
         // The event name is built from STATISTICS_SHOP_NAME, which gives vShopOpen:Buff.
         GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);
         // Removes the club.list handler registered in _OnConstructed, so replies no longer reach
         // this form.
         NetworkEventDispatcher.instance.unregisterSubcommandUpdates(this);
         base._OnDestroy();
      }

      private void _UpdateToxicLevel(int toxicValue)
      {
         string immunityStr = string.Empty;
         Color textBorderColor = Color.white;
         // One frame drives both images, and the returned key is resolved to text below; for
         // example, 60 gives frame 2 and the key ending in MEDIUM.
         uint imageFrame = BuffPanelWidget.GetIntoxication(toxicValue, out immunityStr, out textBorderColor);

         _imageImmunity.ImageFrame = imageFrame;
         _imageImmunityHeartBeat.ImageFrame = imageFrame;
         _lblImmVal.Text = toxicValue.ToString() + "%";
         _lblImmVal.TextBorderColor = textBorderColor;
         _lblImmunity.Text = TextManager.Singleton.GetText(immunityStr);
         // At 100 or more, the list is scrolled to its absorbent entry.
         if (toxicValue >= 100)
         {
            _itemsList.ScrollToAdsorbent();
         }
      }

      private void _UpdateBuffIcons(List<Buff> buffs, int toxic)
      {
         _iconsGrid.DestroyChilds();
         if (buffs != null)
         {
            bool anybsorbent = false;
            for (int i = 0; i < buffs.Count; i++)
            {
               if (buffs[i].proto.isAbsorbent())
               {
                  anybsorbent = true;
                  break;
               }
            }

            // Unlike BuffPanelWidget, every buff is shown here, and each icon has its hint turned
            // on.
            var count = buffs.Count;
            _iconsGrid.Cols = Mathf.Max(BUFF_GRID_COLS_MIN, count);
            for (int i = 0; i < count; i++)
            {
               var buffWidget = Spawn<BuffIconWidget>();
               buffWidget.SetBuff(buffs[i], toxic >= 100 && !anybsorbent);
               buffWidget.setShowHint(true);
               buffWidget.setShowBakground(false);
               buffWidget.AttachTo(_iconsGrid);
            }
         }
         _iconsGrid.InvalidateView();
      }

      protected override void _updateHero(HeroData hero)
      {
         if (hero != null)
         {
            // Slot states are refreshed first, then the icons and toxicity; a null hero leaves the
            // form as it was.
            _itemsList.UpdateSlotsState();
            _UpdateBuffIcons(hero.buffs, hero.toxic);
            _UpdateToxicLevel(hero.toxic);
         }
      }

      private void _OnListUpdate()
      {
         if (_itemsList != null)
         {
            // The list is rebuilt from the shared shop data on each club.list update; toxicity is
            // refreshed only when a hero exists.
            _itemsList.ParseItems(GameData.buffShopData, ShopList.SortTypes.SortOnPrice);
         }
         if(GameData.hero != null)
            _UpdateToxicLevel(GameData.hero.toxic);

      }

      public void showQuestAvatar(QuestAvatar questAvatar)
      {
         // The button is added only when QuestManager says one is needed for this screen; the
         // refresh below runs in both cases.
         if (QuestManager.needCreateTaskButton(SCREEN_STIMULATOR_SHOP_WND, _questButton.Name, _questsPlaces))
         {
            QuestManager.addTaskQuestButton(_questButton, ref _questsPlaces, null);
         }
         QuestManager.updateTaskQuestButtonsOnForm(_questsPlaces, SCREEN_STIMULATOR_SHOP_WND, false);
      }

      public void clickQuestButton(TaskQuestData questData)
      {
         // A tap on a quest button is passed to QuestManager together with this form's button
         // list.
         QuestManager.doClickTaskQuestButton(questData, _questsPlaces);
      }

   }
}
