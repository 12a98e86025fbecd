/*
 * Shows a single dialog that announces a tote result. Show destroys any open instance, spawns a
 * new form and fills it from the last entry of the given list. The form picks the quest avatar
 * whose short name is the enum name "Kaz", then switches both its picture and its hero-class
 * variant. The message comes from a localized template whose placeholders a callback fills.
 * Pressing the result button closes the form and opens the tote view for the same tote id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Logic;
using Logic.ProtocolModels;
using System.Linq;

namespace Gui
{
    public class NpcDialogForm : DialogForm, IFancyForm
    {
        /// <summary>
        /// Only the member name is used, as the avatar short name via ToString; the numeric value
        /// is not read here.
        /// </summary>
        enum NpcType
        {
            Kaz = 20,
        };

        [BindWidget("label_text")]
        private HintedTextWidget _textLabel;

        [BindWidget("switch_avatars")]
        private SwitchWidget _switchAvatars;

        [BindWidget("button_result")]
        private ButtonWidget _btnResult;

        [BindWidget("label_title")]
        private TextWidget _label_title;


        private QuestAvatar _avatar;

        private ToteRewardInfoProtocolModel _toteInfo;

        /// <summary>
        /// Both effects run with the same 0.5 and 1 arguments and pass the caller's callback on to
        /// the effect.
        /// </summary>
        Action<Action> IFancyForm.CreateAppearEffect()
        {
            return (Action callback) => { Fx_KickIn(0.5f, 1f, callback); };
        }

        Action<Action> IFancyForm.CreateConcealEffect()
        {
            return (Action callback) => { Fx_KickOut(0.5f, 1f, callback); };
        }

        /// <summary>
        /// Finds the open NpcDialogForm, or null if there is none; Show uses this to replace an
        /// open form.
        /// </summary>
        public static NpcDialogForm Instance()
        {
            return (Form.Query((Form form) => form is NpcDialogForm)) as NpcDialogForm;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("NpcDialogForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _btnResult.pressed += _ButtonHandler;
        }
        /// <summary>
        /// An existing form is destroyed first, so a second call replaces the dialog rather than
        /// adding another.
        /// </summary>
        public static void Show(List<ToteRewardInfoProtocolModel> toteInfo)
        {
            NpcDialogForm npcDialog = Instance();
            if (npcDialog != null)
            {
                npcDialog.Destroy();
            }

            npcDialog = Widget.Spawn<NpcDialogForm>();
            npcDialog._Init(toteInfo);

        }

        private void _Init(List<ToteRewardInfoProtocolModel> toteInfo)
        {
            _toteInfo = _GetLastToteInfo(toteInfo);
            HeroData hero = GameData.hero;
            _avatar = GameData.getQuestAvatarByShortName(NpcType.Kaz.ToString());
            _label_title.Text = TextManager.Singleton.GetText("TEXTID_TOTALIZATOR");
            if (_avatar != null)
            {

                _SetAvatar(_avatar.image);
            }
            var result = _BuildMsg(_toteInfo.toteId, _toteInfo.stakeWin, _toteInfo.currency, hero);
            _textLabel.Text = result;
        }

        private void _SetAvatar(string image)
        {
            // An unknown image leaves the switch unchanged and logs nothing. Otherwise the
            // now-visible child, if it is itself a switch, is set to the hero class label.
            if (_switchAvatars.Constains(image))
            {
                _switchAvatars.Switch(image);
                Widget widgetCurrent = _switchAvatars.ChildList.Find
                    ((Widget widget) => { return (widget.Visible == true); });

                if (widgetCurrent != null && widgetCurrent is SwitchWidget)
                {
                    SwitchWidget switchCurrent = widgetCurrent as SwitchWidget;
                    if (switchCurrent.Constains(GameData.heroClass.label))
                    {
                        switchCurrent.Switch(GameData.heroClass.label);
                    }
                    else
                    {
                        Log.e("[NpcDialogForm::SetAvatar] Avatar could not be displayed: Hero Class label is unknown [" 
                            + GameData.heroClass.label +"]");
                    }
                }
            }
        }
        private void _ButtonHandler(ButtonWidget button)
        {
            // The form is destroyed before the tote view opens, and the id is still read from this
            // instance's _toteInfo.
            if (button == _btnResult)
            {
                Destroy();
                ToteHandler.showTote(_toteInfo.toteId, false);
            }
        }

        private ToteRewardInfoProtocolModel _GetLastToteInfo(List<ToteRewardInfoProtocolModel> toteResults)
        {
            // Only the newest result is shown; an empty list yields null.
            if (toteResults.Count > 0)
            {
                return toteResults.Last();
            }
            return null;
        }

        private string _BuildMsg(int id, int stakeWin, int currency, HeroData hero)
        {
            // The callback sets checkResult to true only for keys it fills; any other key is left
            // unresolved with checkResult false. A hero.sex other than 0 or 1 on the gendered key
            // is also left unresolved.
            string result= TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_WIN_INFO",
                (string key, ref string value, ref bool checkResult) => {
                    checkResult = false;
                    switch(key)
                    {
                        case "value":
                            value = stakeWin.ToString() + GameRender.GetCurrencyIcon(ToteData.getCurrencyType(currency), GameRender.IconSize.BIG);
                            checkResult = true;
                            break;
                        case "player":
                            value = hero.name;
                            checkResult = true;
                            break;
                        // The key holds both suffixes: sex 0 takes the two characters after '?'
                        // ("ий"), and sex 1 the two after '(' ("ая").
                        case "player?ий(ая)":
                            switch(hero.sex)
                            {
                                case 0:
                                        value = key.Substring(key.IndexOf("?")+1, 2);
                                        checkResult = true;
                                    break;
                                case 1:
                                        value = key.Substring(key.IndexOf("(")+1, 2);
                                        checkResult = true;
                                    break;
                            }
                            break;
                    }
                },
                id
                );
            return result;
        }
    }
}
