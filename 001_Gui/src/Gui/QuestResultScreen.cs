/*
 * A modal screen shown after a battle quest ends. The static `init` stores the quest, and `Show`
 * then spawns the win or fail prototype and fills it. Filling registers name substitutions, builds
 * the localized result text, draws the speaker's portrait and, on a win, shows the reward and
 * sharing block. Placeholders in the text resolve from `_nameSubstitutions`, and links go to a
 * handler set by `SetLinkResolverHandler`. Closing shows reward effects on a win, clears the
 * static quest, sets the `complete_quest` conversion flag and destroys the screen.
 */
using System;
using System.Collections.Generic;
using Animations;
using Common;
using static Common.Strings;
using Geom2d;
using Logic;
using Logic.ProtocolModels;
using static Config;
using Social;
using Graphics;
using GameUtils;

using st = Common.TextManager;

namespace Gui
{
    public sealed class QuestResultScreen : Form, IFancyForm
    {
        [BindWidget("widget_hero")]
        private Widget _heroPlace;

        [BindWidget("hero_inkognito")]
        private Widget _heroUnknown;

        [BindWidget("label_reward")]
        private HintedTextWidget _labelReward;

        [BindWidget("label_share_reward")]
        private TextWidget _labelShareReward;

        [BindWidget("label_xp")]
        private TextWidget _labelXp;

        [BindWidget("label_text")]
        private HintedTextWidget _labelText;

        [BindWidget("button_close")]
        private ButtonWidget _closeBtn;

        [BindWidget("button_ok")]
        private ButtonWidget _okBtn;

        [BindWidget("button_share")]
        private ButtonWidget _shareBtn;

        [BindWidget("main_anchor")]
        private ResizerWidget _resizer;

        [BindWidget("sharing_block")]
        private AnchorWidget _sharingBlock;

        /// <summary>
        /// Both effects delegate to the kick-in and kick-out animations, passing the completion
        /// callback through.
        /// </summary>
        System.Action<System.Action> IFancyForm.CreateAppearEffect()
        {
            return (System.Action callback) =>
            {
                Fx_KickIn(callback);
            };
        }

        System.Action<System.Action> IFancyForm.CreateConcealEffect()
        {
            return (System.Action callback) =>
            {
                Fx_KickOut(callback);
            };
        }

        /// <summary>
        /// Shared by all instances: `init` sets it, `_init` reads it and `clear` nulls it. If
        /// `Show` runs without a prior `init`, the screen stays unfilled.
        /// </summary>
        private static BattleQuestData _quest = null;

        /// <summary>
        /// Keyed by `Substitution.Type` as an int. Friends and enemies take consecutive keys
        /// starting at `Friend0` and `Enemy0`.
        /// </summary>
        private Dictionary<int, BattleQuestForm.Substitution> _nameSubstitutions = new Dictionary<int, BattleQuestForm.Substitution>();
        private bool _isWin;
        private string _resultText;

        private event System.Func<OpenFormLink, bool> _linkResolverHandler;

        public QuestResultScreen()
        { 
            FormType = Form.Type.Modal;
        }

        public void SetLinkResolverHandler(Func<OpenFormLink, bool> handler)
        {
            this._linkResolverHandler = handler;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            // `Hint` is the string `Show` passes to `Spawn`: "win" picks the win prototype, and
            // anything else the fail one.
            if (Hint == "win")
            {
                ApplyProto("QuestResultScreenWin");
            }
            else
            {
                ApplyProto("QuestResultScreenFail");
            }
        }

        public static QuestResultScreen Show(bool win)
        {
            QuestResultScreen f = Spawn<QuestResultScreen>(win ? "win" : "");
            f._init(win);
            return f;
        }

        internal static void init(BattleQuestData quest)
        {
            _quest = quest;
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Close and OK both finish through `_OnCloseButtonPress` with no social reward.
            _closeBtn.pressed += ((ButtonWidget b) => _OnCloseButtonPress(null));
            if (_shareBtn != null)
            {
                _shareBtn.pressed += _OnShareButtonPress;
            }
            _okBtn.pressed += ((ButtonWidget b) => _OnCloseButtonPress(null));
        }

        protected override void _OnDestroy()
        {
            _linkResolverHandler = null;
            base._OnDestroy();
        }

        private void _init(bool win)
        {
            _isWin = win;
            // `_isWin` is recorded before this early return, so the close handler still knows the
            // outcome.
            if (_quest == null || !_quest.isInited())
            {
                return;
            }

            HeroData hero = GameData.hero;
            UnitRenderData opponent = _quest.speaker;
            bool oppInited = opponent != null && opponent.isInited();
            // An absent or uninitialised speaker appears under the localized hidden label, with
            // sex 0 and class -1.
            string opponentName = oppInited ? opponent.name : st.Singleton.GetText("QUEST_HIDDEN_LABEL");
            int opponentSex = oppInited ? opponent.sex : 0;
            int opponentClassId = oppInited ? opponent.classID : -1;
            _Subs((int)BattleQuestForm.Substitution.Type.Hero, hero.name.getBold(), hero.sex, hero.classID);
            _Subs((int)BattleQuestForm.Substitution.Type.Opponent, opponentName.getBold(), opponentSex,
                    opponentClassId);
            _Subs((int)BattleQuestForm.Substitution.Type.Outcome,
                        _quest.reward2str(false, false, GameRender.IconSize.MEDIUM, true).getBold(), -1, -1);

            QuestPrototype proto = GameData.getQuestProto(_quest.qid);
            if (proto != null)
            {
                // The proto's text id is localized. If the proto is missing or the localized text
                // is empty, the placeholder template below is used.
                _resultText = _isWin ? proto.winText : proto.loseText;
                _resultText = st.Singleton.GetText(_resultText);
            }
            if (String.IsNullOrEmpty(_resultText))
            {
                _resultText = _isWin ? "QUEST winText <br>{player}<br>{speaker}<br>{reward}"
                                            : "QUEST loseText <br>{friend1}<br>{enemy1}";
            }

            // A loss appends one more localized line after a line break.
            if (!_isWin)
            {
                _resultText = _resultText + "<br>" + TextManager.Singleton.GetText("BATTLE_LOOSE_INFO_TEXT_2");
            }

            // Exactly one of the two hero widgets is visible, depending on whether there is a
            // speaker. The portrait is drawn only if the unit unpacks.
            _heroUnknown.Visible = _quest.speaker == null;
            _heroPlace.Visible = _quest.speaker != null;
            if (_quest.speaker != null && GameRender.customizer.unpackUnit(_quest.speaker))
            {
                string rendertype = "render" + Utils.rand2(1, 5);
                Units.UnitData ud = GameRender.customizer.unitData;
                Func<Animations.Human, Rect> visualRect = (Animations.Human human) => human.GetChildBBox("anims");
                var image = HumanPhotographer.Instance.DrawPortrait("stand", rendertype, visualRect, _heroPlace.Size, ud, false, false);
                image.AttachTo(_heroPlace);
            }
            if (_quest.friends != null)
            {
                for (int i = 0; i < _quest.friends.Count; i++)
                {
                    UnitRenderData ally = _quest.friends[i];
                    if (ally != null)
                    {
                        // The i-th friend uses key `Friend0 + i`, so the third friend is `Friend0
                        // + 2`. A null entry is skipped but its index is still used up.
                        _Subs((int)BattleQuestForm.Substitution.Type.Friend0 + i, ally.name.getBold(), ally.sex,
                                ally.classID);
                    }
                }
            }

            if (_quest.enemies != null)
            {
                for (int i = 0; i < _quest.enemies.Count; i++)
                {
                    UnitRenderData opp = _quest.enemies[i];
                    if (opp != null)
                    {
                        _Subs((int)BattleQuestForm.Substitution.Type.Enemy0 + i, opp.name.getBold(), opp.sex, opp.classID);
                    }
                }
            }

            if (_isWin)
            {
                _labelReward.Text = _quest.reward2str(false, false, GameRender.IconSize.BIG, false).getBold();
                _labelReward.setItems(_quest.getRewardItems());
                if (_quest.reward != null)
                {
                    _labelXp.Text = _quest.reward.exp.ToString() + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, GameRender.IconSize.BIG);
                }
                // Without sharing, the block and button are hidden and OK is centred in the space
                // they would take.
                bool canShare = GameData.canShareReward(false);
                _sharingBlock.Visible = canShare;
                _shareBtn.Visible = canShare;
                if (!canShare)
                {
                    _okBtn.HorzAnchor = WidgetHorzAnchor.Center;
                }

                if (canShare)
                {
                    // Shows the token's share reward; if there is no token or the text is empty,
                    // the prototype's label stays.
                    var token = PublishUtil.GetToken("battle_quest");
                    if (token != null)
                    {
                        string rew = SharingRewardForm.BuildShareReward(token.reward);
                        if (!string.IsNullOrEmpty(rew))
                        {
                            _labelShareReward.Text = rew;
                        }
                    }
                }
                // Runs after every label and visibility change on a win, so the layout fits the
                // final content.
                _resizer.UpdateSize();
            }

            // The resolver reads `_nameSubstitutions`, which are complete by this point.
            _labelText.Context = _nameResolverText;
            _labelText.Text = _resultText;
            _labelText.SetCustomRaizeHandler(_linkResolver);
        }

        /// <summary>
        /// A positive link id under the touch is passed to the handler as an `OpenFormLink`. If the
        /// handler accepts it, the screen is destroyed with `Form.enableFx` briefly off, then the
        /// flag is restored. This path skips `_OnCloseButtonPress`, so no reward effects run and
        /// the static quest is not cleared.
        /// </summary>
        private bool _linkResolver(Vector pos, out HintedTextWidget.HintedAction hintedAction)
        {
            hintedAction = HintedTextWidget.HintedAction.None;
            int linkId = _labelText.GetHint(pos, "link");
            if (linkId > 0 && _linkResolverHandler != null && _linkResolverHandler((OpenFormLink)linkId))
            {
                bool fx = Form.enableFx;
                Form.enableFx = false;
                Destroy();
                Form.enableFx = fx;
                return true;
            }
            return false;
        }

        private void _OnShareButtonPress(ButtonWidget button)
        {
            if (_isWin)
            {
                // Share is disabled after one press. OK stays disabled while publishing and is
                // re-enabled on each network's result. Each successful post requests its reward,
                // and the final callback closes with the token's reward.
                _shareBtn.SetState(ButtonWidget.State.Disabled);
                PartialSessionTokenProtocolModel protocol = PublishUtil.GetToken("battle_quest");
                if (protocol != null)
                {
                    _okBtn.SetState(ButtonWidget.State.Disabled);
                    string[] args = new string[1] { st.Singleton.ParseAndFormat(GameData.getQuestProto(_quest.qid).name) };
                    SocialPublishData content = new SocialPublishData(SocialPublishData.ShareType.FINISHED_THE_BATTLE_TASK,
                                                                    args, protocol.tokenId);
                    SocialApi.PublishToAll(content,
                            (SocialApi.SocialID id, bool result) =>
                            {
                                _okBtn.SetState(ButtonWidget.State.Normal);
                                if (result)
                                {
                                    Social.PublishUtil.RequestReward(protocol.tokenId, "1", SocialApi.InstanceOf(id).GetOwnerUserData());
                                }
                            },
                            () => _OnCloseButtonPress(protocol.reward)
                    );
                }
            }
            else
            {
                _OnCloseButtonPress(null);
            }
        }

        /// <summary>
        /// On a win the quest reward is combined with the social reward, which is null when closing
        /// without sharing.
        /// </summary>
        private void _OnCloseButtonPress(SharedMessageRewardProtocolModel socialReward)
        {
            if (_isWin) {
                RewardEffectsForm.ShowRewardEffects().SetReward(RewardData.CombineReward(_quest.reward, socialReward));
            }
            // The static quest is cleared before destroying, so the next screen needs a new
            // `init`.
            clear();
            GameData.storedHeroData.checkForUpdate();
            GameData.hero.setConversionFlag(Logic.Tutorial.getConversionIdByName("complete_quest"), true);

            Destroy();
        }

        private void clear()
        {
            _quest = null;
        }

        /// <summary>
        /// Creates the entry for `type` on first use and overwrites its name, sex and class on
        /// later calls.
        /// </summary>
        private void _Subs(int type, string name, int sex, int classId)
        {
            BattleQuestForm.Substitution subs;
            if (!_nameSubstitutions.TryGetValue(type, out subs) || subs == null)
            {
                subs = new BattleQuestForm.Substitution();
                _nameSubstitutions.Add(type, subs);
            }
            subs.name = name;
            subs.sex = sex;
            subs.classId = classId;
        }

        private void _nameResolverText(string theName, ref string theValue, ref bool theResult)
        {
            QuestAnswer.OnContextParam(_nameSubstitutions, theName, ref theValue, ref theResult);
        }
    }
}
