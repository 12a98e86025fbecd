/*
 * Shows a hero's intoxication level and up to three buff icons in a panel that sits under a
 * HeroForm, and opens BuffShopForm when its button is pressed. OnUpdateData gets the hero from the
 * nearest HeroForm ancestor. Unless updates are locked, it then refreshes the button state, the
 * toxic label and image frame, and the icon grid, in that order. GetIntoxication is static, and
 * BuffShopForm also uses it to turn a percentage into an image frame and a text key. A star effect
 * plays through the optional animation group, and _isEffectPlaying stops it from restarting while
 * it runs.
 */
using System;
using System.Collections.Generic;
using Common;
using Gui.Animation;
using Gui.Map;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

namespace Gui
{
   [TypeName("buff_panel")]
   public sealed class BuffPanelWidget : Widget
   {
      [BindWidget("buffs_btn")]
      private ButtonWidget _buffsBtn;
      [BindWidget("label_toxic")]
      private TextWidget _toxicLabel;
      [BindWidget("image_immunity")]
      private ImageWidget _immunityImage;
      [BindWidget("image_immunity_hearbeat")]
      private ImageWidget _immunityHearbeatImage;
      [BindWidget("widget_buffs_images")]
      private GridWidget _iconsGrid;
      [BindWidget("immunity_touch")]
      private TouchAreaWidget _immunityTouch;
      [BindWidget("buff_anims")]
      private AnimationGroupWidget _animGroup;

      private bool _updateLocked = false;

      /// <summary>
      /// Setting the same value again does nothing. Only the change from true to false calls
      /// InvalidateData, so a refresh skipped while the panel was locked happens once it is
      /// unlocked.
      /// </summary>
      public bool LockUpdate
      {
         get{ return _updateLocked; }
         set
         {
            if (_updateLocked != value)
            {
               _updateLocked = value;
               if (!_updateLocked)
               {
                  InvalidateData();
               }
            }
         }
      }

      public BuffPanelWidget()
      {
         ConsumeTouches = true;
         WantTouches = true;
      }

      protected override void _ConstructHierarchy()
      {
         base._ConstructHierarchy();
         ApplyProto("BuffPanelWidget");
      }

      protected override void _OnConstructed()
      {
         base._OnConstructed();
         _buffsBtn.pressed += _OnBuffsButtonPress;
         // The tap argument is ignored; the hint depends only on which HeroForm hosts the panel.
         _immunityTouch.tapped += (a) => _HandleImmunityTap();
         // The animation group is optional in the prototype, so the completion handler is attached
         // only when it was bound; startStarEffect checks the same null.
         if (_animGroup != null)
         {
            _animGroup.animationsComplete += _animCompleteStar;
         }
      }

      private void _HandleImmunityTap()
      {
         // The stat hints are shown only for the player's own hero inside a HeroForm; another
         // hero, or no HeroForm, gets null.
         HeroForm heroForm = this.FindAncestorByType<HeroForm>();
         List<CharacterData> paramsHint = null;
         if (heroForm != null && !heroForm.IsOther)
         {
            paramsHint = GameData.heroParamsHints;
         }
         HintHelper.showImmunityHint(_immunityTouch, _buffsBtn, paramsHint);
      }

      public override void OnUpdateData()
      {
         base.OnUpdateData();
         HeroForm heroForm = this.FindAncestorByType<HeroForm>();
         // Without a HeroForm ancestor there is no hero to show, so the panel keeps whatever it
         // displayed before.
         if (heroForm == null)
         {
            return;
         }
         var hero = heroForm.GetHeroData();
         // A hero that is not initialised, or a locked panel, also leaves the display untouched;
         // unlocking calls InvalidateData, which brings the update back here.
         if (hero == null || !hero.isInited() || _updateLocked)
         {
            return;
         }
         // The shop button is enabled only when the form shows the player's own hero, and disabled
         // for another hero.
         _SetBuyButtonState(!heroForm.IsOther);
         _UpdateToxicLavel(hero.toxic);
         _UpdateBuffIcons(hero.buffs, hero.toxic);
      }

      /// <summary>
      /// The grid keeps at least one column, so an empty buff list still lays out; at most three
      /// icons are shown here, while the shop form shows every buff.
      /// </summary>
      private int BUFF_GRID_COLS_MIN = 1;
      private int MAX_VIEW_BUFFS = 3;

      /// <summary>
      /// Maps a percentage to frame 0 to 4 and a key suffix in steps of 25. For example, 80 fails
      /// the &gt;=100 test and passes &gt;=75, giving frame 3 and HIGH. Values of 100 or more give
      /// frame 4, and negative values give frame 0. The border colour comes out white on every
      /// branch.
      /// </summary>
      public static uint GetIntoxication(int intoxication, out string immunityStr, out Color textBorderColor)
      {
         uint imageFrame;
         immunityStr = "ZERO";
         textBorderColor = Color.white;

         if (intoxication >= 100)
         {
            imageFrame = 4;
            textBorderColor = Color.white;
            immunityStr = "FULL";
         }
         else if (intoxication >= 75)
         {
            imageFrame = 3;
            immunityStr = "HIGH";
         }
         else if (intoxication >= 50)
         {
            imageFrame = 2;
            immunityStr = "MEDIUM";
         }
         else if (intoxication >= 25)
         {
            imageFrame = 1;
            immunityStr = "LOW";
         }
         else
         {
            imageFrame = 0;
            immunityStr = "ZERO";
         }
         // The branches above pick only the suffix; this prefix turns it into the full text key
         // that BuffShopForm passes to TextManager.
         immunityStr = "CLUB_STIMULATOR_TOXIC_" + immunityStr;
         return imageFrame;
      }

      private void _UpdateToxicLavel(int intoxication)
      {
         string immunityStr = string.Empty;
         Color textBorderColor = Color.white;

         _immunityImage.ImageFrame = GetIntoxication(intoxication, out immunityStr, out textBorderColor);
         // The heartbeat image is optional; when present, it copies the main frame so both show
         // the same level.
         if (_immunityHearbeatImage != null)
         {
            _immunityHearbeatImage.ImageFrame = _immunityImage.ImageFrame;
         }
         // The label prints the raw number, so a value above 100, such as 120, shows as 120%.
         _toxicLabel.Text = intoxication.ToString() + "%";
         _toxicLabel.TextBorderColor = textBorderColor;
      }

      private void _UpdateBuffIcons(List<Buff> buffs, int toxic)
      {
         // Old icons are destroyed first so that repeated updates do not pile up children.
         _iconsGrid.DestroyChilds();
         if (buffs != null)
         {
            // The scan stops at the first absorbent buff, and its result is applied to every icon
            // below.
            bool anybsorbent = false;
            for (int i = 0; i < buffs.Count; i++)
            {
               if (buffs[i].proto.isAbsorbent())
               {
                  anybsorbent = true;
                  break;
               }
            }

            // With 5 buffs, count is 3 and the grid gets 3 columns; with an empty list, count is 0
            // and the grid keeps 1 column.
            var count = Mathf.Min(MAX_VIEW_BUFFS, buffs.Count);
            _iconsGrid.Cols = Mathf.Max(BUFF_GRID_COLS_MIN, count);
            for (int i = 0; i < count; i++)
            {
               var buffWidget = Spawn<BuffIconWidget>();
               // The second flag is true only when toxicity is 100 or more and no buff in the
               // whole list is absorbent.
               buffWidget.SetBuff(buffs[i], toxic >= 100 && !anybsorbent);
               buffWidget.setShowBakground(false);
               buffWidget.AttachTo(_iconsGrid);
            }
         }
         // The grid is invalidated even when buffs is null, so a cleared grid is redrawn.
         _iconsGrid.InvalidateView();
      }

      private void _SetBuyButtonState(bool enabled)
      {
         if(enabled)
         {
            _buffsBtn.SetState(ButtonWidget.State.Normal);
         }
         else
         {
            _buffsBtn.SetState(ButtonWidget.State.Disabled);
         }
      }

      private void _OnBuffsButtonPress(ButtonWidget button)
      {
         Spawn<BuffShopForm>();
      }

      /// <summary>
      /// The centre is read from the grid's screen rectangle at call time, so it follows the
      /// current layout.
      /// </summary>
      public Geom2d.Vector getBuffsGridCenter()
      {
         return _iconsGrid.ScreenRect.Center;
      }

      public void startStarEffect()
      {
         // The call is ignored while a previous run is still playing or when no animation group
         // was bound.
         if(_isEffectPlaying || _animGroup == null) return;
         _isEffectPlaying = true;
         _animGroup.StartFork();
      }

      private bool _isEffectPlaying = false;

      /// <summary>
      /// Runs when the animation group completes; clearing the flag lets startStarEffect start the
      /// effect again.
      /// </summary>
      private void _animCompleteStar(AnimableWidget w)
      {
         _isEffectPlaying = false;
      }

   }
}
