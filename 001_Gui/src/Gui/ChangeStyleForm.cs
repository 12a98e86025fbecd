/*
 * Modal dialog that confirms a change of the hero's style. On OK it either opens SelectStyleForm
 * in change mode or, after a warning, opens GroupForm for the hero's group. On construction it
 * builds a key-to-text map with the hero's name, the price from config (default 100) shown in
 * rubies, the current class name under style, and the other class names under numbered keys. Both
 * labels get a resolver that looks keys up in that map, and the picture for the current class is
 * made visible.
 */
using System;
using System.Collections.Generic;
using Common;
using Gui.Map;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
   public class ChangeStyleForm : DialogForm
   {
      [BindWidget("label_text1")]
      private TextWidget _labelText1;
      [BindWidget("label_text2")]
      private TextWidget _labelText2;

      [BindWidget("button_ok")]
      private ButtonWidget _okBtn;

      [BindWidget("character_rock")]
      private ImageWidget _characterRock;
      [BindWidget("character_meloman")]
      private ImageWidget _characterMeloman;
      [BindWidget("character_urban")]
      private ImageWidget _characterUrban;
      [BindWidget("character_club")]
      private ImageWidget _characterClub;

      public ChangeStyleForm()
      {
         FormType = Form.Type.Modal;
      }

      public static void Show()
      {
         Spawn<ChangeStyleForm>();
      }

      protected override void _ConstructHierarchy()
      {
         base._ConstructHierarchy();
         ApplyProto("ChangeStyleForm");
      }

      protected override void _OnConstructed()
      {
         base._OnConstructed();
         _okBtn.pressed += _OnChangeStyle;

         int price = Config.GetValue(ConfigParam.CHANGE_STYLE_COST, 100);

         Dictionary<string, string> _params = new Dictionary<string, string>();
         _params.Add("name", _heroData.name);
         _params.Add("price", GameRender.getCost(price, GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM));

         // j counts only the classes that are not the hero's, in the order getClasses returns
         // them. For example, with classes 1 to 4 and the hero on 2, classes 1, 3 and 4 become
         // style_1, style_2 and style_3.
         int j = 1;
         foreach (KeyValuePair<int, HeroClassData> theClass in GameData.getClasses())
         {
            string className = TextManager.Singleton.GetText(theClass.Value.name);
            if (theClass.Value.id == GameData.hero.classID)
            {
               _params.Add("style", className);
            }
            else
            {
               _params.Add("style_" + j, className);
               j++;
            }
         }
         // Both labels share the same map; a key found there resolves to its value, and any other
         // key reports no match.
         _labelText1.Context = new ContextKeyResolver((string theName, ref string theValue, ref bool theResult) => _labelFormatResolver(_params, theName, ref theValue, ref theResult));
         _labelText2.Context = new ContextKeyResolver((string theName, ref string theValue, ref bool theResult) => _labelFormatResolver(_params, theName, ref theValue, ref theResult));

         _getCharImage(GameData.hero.classID).Visible = true;
      }

      private void _labelFormatResolver(Dictionary<string, string> _keyParams, string key, ref string value, ref bool result)
      {
         // A null map makes every lookup report no match instead of throwing.
         if (_keyParams == null)
         {
            result = false;
            return;
         }

         string val = null;
         
         result = _keyParams.TryGetValue(key, out val);
         
         // On a miss, TryGetValue leaves val null, so value becomes null and result is false.
         value = val;
      }

      private ImageWidget _getCharImage(int classID)
      {
         // Class IDs 1 to 4 each select one picture; any other ID returns null.
         switch(classID)
         {
            case 1:
               return _characterRock;
            case 2:
               return _characterMeloman;
            case 3:
               return _characterUrban;
            case 4:
               return _characterClub;
         }
         return null;
      }

      private void _OnChangeStyle(ButtonWidget b)
      {
         // With grId 0, the dialog closes and the map is hidden. A restore action is queued to
         // show the map again, and SelectStyleForm opens with changeStyleMode set.
         if (_heroData.grId == 0)
         {
            Destroy();
            MapForm.Get().Visible = false;
            MainForm.Current.AddRestoreAction(() => MapForm.Get().Visible = true);
            Spawn<SelectStyleForm>((form)=>form.changeStyleMode = true);
         }
         else
         {
            // Otherwise the player is warned first. Only on confirmation does the dialog close,
            // queue Show as a restore action and open GroupForm with the hero's group ID.
            MessageForm.GroupWarning("TRAINING_CHANGE_STYLE_GROUP_HINT", (ok) => 
            {
               if (ok)
               {
                  Destroy();
                  MainForm.Current.AddRestoreAction(Show);
                  GroupForm.Spawn(GameData.hero.grId,5);
               }
            });
         }
      }

   }
}
