/*
 * Shows a reward dialog for an opened present in a plain, club or promo layout, chosen by the hint
 * passed to Spawn. The static show methods spawn this form or a subclass and call an init method.
 * Init fills the title, description, reward text, item list, special prize widget and the sharing
 * and reroll switches from the reward data. The hint flags are set while the hierarchy is built,
 * before Init runs, and both Init and the button handlers branch on them. Every exit goes through
 * _close, which shows reward effects, may send a reroll cancel query, and destroys the form.
 */
using System;
using System.Collections.Generic;
using static Gui.TrainingForm;

namespace Gui
{
    public class PresentForm : DialogForm
    {
        /// <summary>
        /// Passed to Spawn by showForClub and compared in _ApplyCustomProto; also used as the key
        /// for the share token lookup in Social.PublishUtil.GetToken.
        /// </summary>
        private const string CLUB_TYPE_HINT = "club";
        /// <summary>
        /// Passed to Spawn by showWithReroll; selects the promo proto and the reroll page.
        /// </summary>
        private const string PROMO_TYPE_HINT = "promo";
        /// <summary>
        /// In _buttonReroll_pressed this gap is added to the current server time, and the event end
        /// time must be later than that sum.
        /// </summary>
        private const long PROMO_TIME_END_GAP = 15000; // 15 сек. время до окончания ивента когда заблокируется рерол

        /// <summary>
        /// Set only in _ApplyCustomProto. When true, Init skips the item lookup and instead turns
        /// on sharing and the club background.
        /// </summary>
        private bool _isClubType;
        /// <summary>
        /// When true, the reroll switch shows page "two", and close, OK and escape all pass true
        /// for cancelReroll.
        /// </summary>
        private bool _isPromoType;

        [BindWidget("label_title")]
        protected TextWidget _textTitle;
        [BindWidget("label_text")]
        protected TextWidget _textText;
        [BindWidget("reward_area")]
        protected HintedTextWidget _textReward;
        [BindWidget("button_close")]
        protected ButtonWidget _buttonClose;
        [BindWidget("place")]
        protected ImageWidget _imagePlace;
        [BindWidget("switch_social")]
        protected SwitchWidget _socialSwitch;
        [BindWidget("switch_reroll")]
        protected SwitchWidget _rerollSwitch;
        [BindWidget("label_reward_sharing")]
        protected TextWidget _textSharingReward;
        [BindWidget("sharing_panel")]
        protected Widget _sharingPanel;
        [BindWidget("item_reward_panel")]
        protected Widget _itemsRewardPanel;
        [BindWidget("reward_panel")]
        protected Widget _textRewardPanel;
        [BindWidget("ImageClubs")]
        protected ImageWidget _imageClubs;
        [BindWidget("anchor_main")]
        protected ResizerWidget _anchorMain;
        [BindWidget("special_prize")]
        protected Widget _prizeWidget;
        [BindWidget("reward_items_area")]
        protected HintedTextWidget _itemsReward;

        /// <summary>
        /// Spawned for each unique item in _showSpecialPrize and attached under _prizeWidget; this
        /// form owns it and tears it down in _clearSpecialPrize.
        /// </summary>
        protected EventSpecialPrizeWidget _prizeItemWidget;

        /// <summary>
        /// Set only in club mode from canShareReward. It picks the sharing switch page and makes
        /// escape do nothing.
        /// </summary>
        private bool _isSharing;
        private bool _isPrize;
        /// <summary>
        /// Item proto taken from a UseResultData reward. It feeds the title, description, reroll
        /// price and reroll request id, and stays null for club forms and for other reward types.
        /// </summary>
        protected Logic.ItemProto _proto;
        protected Logic.RewardData _rewardData;
        
        /// <summary>
        /// ApplyProto runs after base construction and reads Hint, so the hint must already be set
        /// by Spawn at this point.
        /// </summary>
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            _ApplyCustomProto();
        }

        /// <summary>
        /// Virtual so subclasses can apply their own proto. Any hint other than the two constants,
        /// including none, falls back to "PresentForm".
        /// </summary>
        protected virtual void _ApplyCustomProto()
        {
            if (Hint == CLUB_TYPE_HINT)
            {
                _isClubType = true;
                ApplyProto("ClubPresentForm");
            }
            else if (Hint == PROMO_TYPE_HINT)
            {
                _isPromoType = true;
                ApplyProto("PromoPresentForm");
            }
            else
            {
                ApplyProto("PresentForm");
            }
        }

        /// <summary>
        /// Handlers are attached here because bound widgets exist only after construction; a
        /// missing close button or switch is skipped.
        /// </summary>
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_buttonClose != null)
            {
                _buttonClose.pressed += _buttonClose_pressed;
            }

            // In both switches the right buttons act like OK. The left button on page "two" shares
            // or rerolls.
            _subscribeBtnGroup(_socialSwitch, _buttonShare_pressed, _buttonOk_pressed);
            _subscribeBtnGroup(_rerollSwitch, _buttonReroll_pressed, _buttonOk_pressed);

            Audio.SoundManager.PlayRandomChestOpenSound();
        }

        /// <summary>
        /// The special prize widget is removed before base teardown so it does not outlive its
        /// parent.
        /// </summary>
        protected override void _OnDestroy()
        {
            _clearSpecialPrize();
            base._OnDestroy();
        }

        protected override void _OnDestroyed()
        {
            Logic.GameData.notificationData.clearNotification("gift");
            base._OnDestroyed();
        }

        /// <summary>
        /// The reroll button is the left button on page "two" of the reroll switch. Returns null
        /// when the switch is missing or the child is not a ButtonWidget.
        /// </summary>
        private ButtonWidget getRerollButton()
        {
            if (_rerollSwitch != null)
            {
                return WidgetFindHelper.findTagNameChild("two", "button_left", _rerollSwitch) as ButtonWidget;
            }
            return null;
        }

        /// <summary>
        /// Searches pages "one" and "two" by tag name. Each right button gets rightAction, and only
        /// page "two" has its left button wired to leftAction. Missing children are skipped.
        /// </summary>
        private void _subscribeBtnGroup(Widget container, Action<ButtonWidget> leftAction, Action<ButtonWidget> rightAction)
        {
            if (container == null)
            {
                return;
            }
            ButtonWidget right = WidgetFindHelper.findTagNameChild("one", "button_right", container) as ButtonWidget;
            if (right != null)
            {
                right.pressed += rightAction;
            }
            right = WidgetFindHelper.findTagNameChild("two", "button_right", container) as ButtonWidget;
            if (right != null)
            {
                right.pressed += rightAction;
            }
            ButtonWidget left = WidgetFindHelper.findTagNameChild("two", "button_left", container) as ButtonWidget;
            if (left != null)
            {
                left.pressed += leftAction;
            }
        }

        /// <summary>
        /// Plain layout with no hint; Init uses an empty short name.
        /// </summary>
        public static void show(Logic.RewardData rewardData)
        {
            PresentForm form = Spawn<PresentForm>();
            form.Init(rewardData);
        }

        /// <summary>
        /// The promo hint shows the reroll page and makes plain closing cancel the reroll.
        /// </summary>
        public static void showWithReroll(Logic.RewardData rewardData)
        {
            PresentForm form = Spawn<PresentForm>(PROMO_TYPE_HINT);
            form.Init(rewardData);
        }

        public static void showForClub(Logic.RewardData rewardData, string shortName)
        {
            PresentForm form = Spawn<PresentForm>(CLUB_TYPE_HINT);
            form.Init(rewardData, shortName);
        }

        /// <summary>
        /// The event-personal, task and promo-event variants spawn subclasses and call their own
        /// init methods instead of Init.
        /// </summary>
        public static void showForEventPersonal(Logic.RewardData rewardData, string eventName, Dictionary<string, string> rewardParams)
        {
            EventPersonalPresentForm form = Spawn<EventPersonalPresentForm>();
            form.InitPresentReward(rewardData, eventName, rewardParams);
        }

        public static void showTaskReward(int questId, Logic.RewardData rewardData)
        {
            TaskRewardForm form = Spawn<TaskRewardForm>();
            form.InitTaskReward(questId, rewardData);
        }

        /// <summary>
        /// Before the main tutorial is finished, showing is deferred. The handler removes itself on
        /// the first tutorialFinished event, so the form opens only once.
        /// </summary>
        public static void showPromoEventReward(Logic.PromoEventRewardMail promo)
        {
            if (!TutorialForm.isMainTutorialFinished)
            {
                Action<TutorialForm> callback = null;
                callback = (tutorial) => {
                    TutorialForm.tutorialFinished -= callback;
                    _showPromoRewardEventForm(promo);
                };
                TutorialForm.tutorialFinished += callback;
                return;
            }
            _showPromoRewardEventForm(promo);
        }
        
        private static void _showPromoRewardEventForm(Logic.PromoEventRewardMail promo)
        {
            PromoEventRewardForm form = Spawn<PromoEventRewardForm>();
            form.InitPromoEventReward(promo);
        }

        /// <summary>
        /// Title defaults to the generic present title and the description to empty. In non-club
        /// mode, item-specific text and image appear only for UseResultData; the proto comes from
        /// the source item if present, otherwise it is looked up by protoId. In club mode,
        /// shortName picks the background frame.
        /// </summary>
        public virtual void Init(Logic.RewardData rewardData, string shortName)
        {
            _rewardData = rewardData;
            string titleText = Common.TextManager.Singleton.GetText("STUDIO_OPEN_PRESENT_TITLE");
            string descText = String.Empty;
            _isSharing = false;
            
            if (!_isClubType)
            {
                Logic.UseResultData useResult = rewardData as Logic.UseResultData;
                if (useResult != null)
                {
                    _proto = useResult.src != null ? useResult.src.proto : Logic.GameData.getItemProto(useResult.protoId);
                    if (_proto != null)
                    {
                        if (!String.IsNullOrEmpty(_proto.name))
                        {
                            titleText = Common.TextManager.Singleton.GetText(_proto.name);
                        }
                        
                        // Prefers shortHint if it is a known text key, then hint, else empty. For
                        // example, a proto with a null shortHint and a known hint uses hint.
                        string desc = _proto.shortHint != null && Common.TextManager.Singleton.IsText(_proto.shortHint) ? _proto.shortHint : _proto.hint != null && Common.TextManager.Singleton.IsText(_proto.hint) ? _proto.hint : String.Empty;
                        if (!String.IsNullOrEmpty(desc))
                        {
                            // The resolver fills the "desc" parameter of the chosen text from the
                            // proto's desc.
                            descText = Common.TextManager.Singleton.ParseAndFormat(desc, _replacedItemParamsResolver);
                        }
                        if (_imagePlace != null)
                        {
                            _imagePlace.ImageId = _proto.getItemImageId();
                        }

                        // Sets the reroll price on the button now; _updateHero refreshes it when
                        // hero data changes.
                        _updateRerollPriceText(useResult);                        
                    }
                }
            }
            else
            {
                _isSharing = Logic.GameData.canShareReward();
                _setClubBg(shortName);
                titleText = Common.TextManager.Singleton.GetText("GROUP_CLUB_REWARD_TITLE");
                // The hero's name is formatted into the club reward text.
                descText = Common.TextManager.Singleton.ParseAndFormat("GROUP_CLUB_REWARD_TEXT", Logic.GameData.hero.name);
            }

            if (_textTitle != null)
            {
                _textTitle.Text = titleText;
            }
            if (_textText != null)
            {
                _textText.Text = descText;
            }

            _showSpecialPrize(rewardData);


            // Each reward panel is shown only when its built text is non-empty and hidden
            // otherwise. With no reward data, both panels are left as constructed.
            if (_textReward != null && _rewardData != null)
            {
                string rewardText = rewardData.buildText(Logic.GameRender.IconSize.BIG, false, false);
                if (!String.IsNullOrEmpty(rewardText))
                {
                    _textRewardPanel.Visible = true;
                    _textReward.Text = rewardText;
                }
                else
                {
                    _textRewardPanel.Visible = false;
                }
            }
            if (_itemsReward != null && _rewardData != null)
            {
                string items = rewardData.buildItems();
                if (!String.IsNullOrEmpty(items))
                {
                    _itemsRewardPanel.Visible = true;
                    _itemsReward.Text = items;
                    _itemsReward.setItems(rewardData.getItems());
                }
                else
                {
                    _itemsRewardPanel.Visible = false;
                }
            }

            // Called after _isSharing and _isPromoType are settled, since both switches depend on
            // them.
            _showSharing();
            _showReroll();

            // Resizes after the text and visibility changes so the layout fits the new content.
            if (_anchorMain != null)
            {
                _anchorMain.UpdateSize();
            }
        }

        /// <summary>
        /// Hero data can change the price shown through BuildItemPriceDiscount, so the reroll text
        /// is rebuilt.
        /// </summary>
        protected override void _updateHero(Logic.HeroData hero)
        {
            base._updateHero(hero);
            _updateRerollPriceText(_rewardData);
        }

        /// <summary>
        /// Renders the reroll price with the current hero data and formats it into
        /// PROMO_BUTTON_REROLL_TEXT. Non-UseResultData rewards and a missing button leave the text
        /// as is.
        /// </summary>
        private void _updateRerollPriceText(Logic.RewardData rewardData)
        {
            if (rewardData is Logic.UseResultData)
            {
                Logic.UseResultData useResult = rewardData as Logic.UseResultData;
                if (useResult != null)
                {
                    ButtonWidget rerollBtn = getRerollButton();
                    if (rerollBtn != null)
                    {
                        rerollBtn.Text = Common.TextManager.Singleton.ParseAndFormat(
                            "PROMO_BUTTON_REROLL_TEXT",
                            Logic.GameRender.BuildItemPriceDiscount(
                                useResult.rerollPrice,
                                _proto,
                                GetHeroData(),
                                Logic.GameRender.IconSize.BIG));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the club short name to an image frame; for example, "club3" gives frame 2. Unknown
        /// names give frame 0, and a null or empty name leaves the frame unchanged.
        /// </summary>
        private void _setClubBg(string shortName)
        {
            if (!String.IsNullOrEmpty(shortName))
            {
                switch (shortName)
                {
                    case "club1":
                        _imageClubs.ImageFrame = 0;
                        break;
                    case "club2":
                        _imageClubs.ImageFrame = 1;
                        break;
                    case "club3":
                        _imageClubs.ImageFrame = 2;
                        break;
                    case "club4":
                        _imageClubs.ImageFrame = 3;
                        break;
                    case "club5":
                        _imageClubs.ImageFrame = 4;
                        break;
                    case "clab_winter_sale":
                        _imageClubs.ImageFrame = 5;
                        break;
                    default:
                        _imageClubs.ImageFrame = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Promo forms get page "two" with the reroll button; all others get page "one".
        /// </summary>
        private void _showReroll()
        {
            if (_rerollSwitch == null)
            {
                return;
            }
            if (_isPromoType)
            {
                _rerollSwitch.Switch("two");
            }
            else
            {
                _rerollSwitch.Switch("one");
            }
        }

        /// <summary>
        /// When sharing, shows page "two" and the sharing panel, and fills in the share reward text
        /// if a club share token exists. Otherwise it shows page "one" and hides the panel.
        /// </summary>
        private void _showSharing()
        {
            if (_socialSwitch == null)
            {
                return;
            }
            if (_isSharing)
            {
                _socialSwitch.Switch("two");
                if (_sharingPanel != null)
                {
                    _sharingPanel.Visible = true;
                    Logic.ProtocolModels.PartialSessionTokenProtocolModel token = Social.PublishUtil.GetToken(CLUB_TYPE_HINT);
                    if (token != null)
                    {
                        Logic.ProtocolModels.SharedMessageRewardProtocolModel reward = token.reward;
                        string shareReward = SharingRewardForm.BuildShareReward(reward);
                        if (!string.IsNullOrEmpty(shareReward))
                        {
                            _textSharingReward.Text = shareReward;
                        }
                    }
                }
            }
            else
            {
                _socialSwitch.Switch("one");
                if (_sharingPanel != null)
                {
                    _sharingPanel.Visible = false;
                }
            }
        }

        /// <summary>
        /// Detaches before destroying and nulls the field, so repeated calls do nothing.
        /// </summary>
        private void _clearSpecialPrize()
        {
            if (_prizeItemWidget != null)
            {
                _prizeItemWidget.Detach();
                _prizeItemWidget.Destroy();
                _prizeItemWidget = null;
            }
        }

        /// <summary>
        /// Prize visibility follows whether the reward has a unique item. The old widget is cleared
        /// first so a second Init does not stack widgets. The prefab is picked by the item's short
        /// name; for example, "minigun" gives "Revenger".
        /// </summary>
        private void _showSpecialPrize(Logic.RewardData rewardData)
        {
            if (_prizeWidget == null)
            {
                return;
            }

            Logic.Item uniqueItem = rewardData.findUniqueItem();
            _isPrize = uniqueItem != null;
            _prizeWidget.Visible = _isPrize;
            if (_isPrize)
            {
                _clearSpecialPrize();

                string prefab = String.Empty;
                switch (uniqueItem.proto.shortName)
                {
                    case "zombie":
                        prefab = "Zombie";
                        break;
                    case "aBrain":
                        prefab = "Brain";
                        break;
                    case "draculaAdp":
                        prefab = "Dracula";
                        break;
                    case "aJaws":
                        prefab = "Jaws";
                        break;
                    case "minigun_t1":
                        prefab = "Minigun";
                        break;
                    case "minigun":
                        prefab = "Revenger";
                        break;
                    case "woodStake":
                        prefab = "WoodStake";
                        break;
                }
                _prizeItemWidget = Spawn<EventSpecialPrizeWidget>(prefab);
                _prizeItemWidget.SetItem(uniqueItem.proto, uniqueItem.getUpgradedLevel());
                _prizeItemWidget.AttachTo(_prizeWidget);
            }
        }

        /// <summary>
        /// Overload for non-club forms, passing an empty short name.
        /// </summary>
        public virtual void Init(Logic.RewardData rewardData)
        {
            Init(rewardData, string.Empty);
        }

        private void _buttonClose_pressed(ButtonWidget widget)
        {
            _close(null, _isPromoType);
        }

        /// <summary>
        /// Works only while the latest presents event is still open past the gap; otherwise it
        /// shows a warning and the form stays open. If the proto has a positive id and the player
        /// can pay, it sends promo.buy with reroll set and closes without cancelling. In every
        /// other case it closes with cancel, which sends "promo.cr".
        /// </summary>
        private void _buttonReroll_pressed(ButtonWidget widget)
        {
            Logic.PromoEventData presentsEvent = Logic.GameData.getLatestPresentsEvent();
            if (presentsEvent != null && presentsEvent.etm > (GameCore.LogicSession.serverTimeL + PROMO_TIME_END_GAP))
            {
                bool reroll = true;
                if (_proto != null && _proto.id > 0)
                {
                    Logic.UseResultData useResult = _rewardData as Logic.UseResultData;
                    if (useResult != null && ShopBuyMessageForm.checkForMoney(useResult.rerollPrice))
                    {
                        Logic.ProtocolModels.PromoEventBuyItemRequestProtocolModel request = new Logic.ProtocolModels.PromoEventBuyItemRequestProtocolModel();
                        request.itemId = _proto.id;
                        request.reroll = true;
                        GameCore.NetworkClient.SendQuery("promo.buy", request);
                        reroll = false;
                    }
                }
                _close(null, reroll);
            }
            else
            {
                MessageForm.Warning("PROMO_EVENT_CLOSED");
            }
        }

        /// <summary>
        /// Works only when a club share token exists. The close button and both sharing buttons are
        /// disabled while publishing. The result callback turns close and OK back on and requests
        /// the reward on success; the completion callback closes with the token's reward.
        /// </summary>
        private void _buttonShare_pressed(ButtonWidget widget)
        {
            Logic.ProtocolModels.PartialSessionTokenProtocolModel protocol = Social.PublishUtil.GetToken(CLUB_TYPE_HINT);
            if (protocol != null)
            {
                _setBtnsStateForShareProcess(ButtonWidget.State.Disabled);

                var data = new SocialPublishData(SocialPublishData.ShareType.CLUB, null, protocol.tokenId);
                    
                var ok_left = WidgetFindHelper.findTagNameChild("two", "button_left", _socialSwitch) as ButtonWidget;
                if (ok_left!=null)
                {
                    ok_left.SetState(ButtonWidget.State.Disabled);

                    SocialApi.PublishToAll(
                        data,
                        (SocialApi.SocialID id, bool isSuccess) =>
                        {
                            _setBtnsStateForShareProcess(ButtonWidget.State.Normal);

                            if (isSuccess)
                            {
                                Social.PublishUtil.RequestReward(
                                    protocol.tokenId,
                                    "1",
                                    SocialApi.InstanceOf(id).GetOwnerUserData());
                            }
                        },
                        () => { _close(protocol.reward); }
                    );
                }
            }
        }

        /// <summary>
        /// While sharing is offered, escape is ignored, so the user must pick a button.
        /// </summary>
        override protected void OnEscape()
        {
            if (!_isSharing)
            {
                _close(null, _isPromoType);
            }
        }

        /// <summary>
        /// Reward effects show the form's reward combined with the social reward, which is null
        /// when nothing was shared. A "promo.cr" query is sent before the form is destroyed when
        /// cancelReroll is set.
        /// </summary>
        protected void _close(Logic.ProtocolModels.SharedMessageRewardProtocolModel socialReward, bool cancelReroll)
        {
            var effects = RewardEffectsForm.ShowRewardEffects();
            effects.SetReward(Logic.RewardData.CombineReward(_rewardData, socialReward));

            if (cancelReroll)
            {
                GameCore.NetworkClient.SendQuery("promo.cr");
            }

            Destroy();
        }

        /// <summary>
        /// The share path never cancels a reroll.
        /// </summary>
        private void _close(Logic.ProtocolModels.SharedMessageRewardProtocolModel socialReward)
        {
            _close(socialReward, false);
        }
        /// <summary>
        /// Touches the close button and the OK button on page "two" of the sharing switch; the
        /// share button itself is handled separately.
        /// </summary>
        private void _setBtnsStateForShareProcess(ButtonWidget.State state)
        {
            _buttonClose.SetState(state);

            var ok_right = WidgetFindHelper.findTagNameChild("two", "button_right", _socialSwitch) as ButtonWidget;
            if (ok_right != null)
            {
                ok_right.SetState(state);
            }
        }

        protected void _buttonOk_pressed(ButtonWidget widget)
        {
            _close(null, _isPromoType);
        }

        /// <summary>
        /// Handles only the "desc" name: it formats the proto's desc when that is a known text key,
        /// else uses empty, and reports true. Other names report false.
        /// </summary>
        private void _replacedItemParamsResolver(string theName, ref string theValue, ref bool theResult)
        {
            theResult = false;
            if (theName == "desc")
            {
                theValue = Common.TextManager.Singleton.IsText(_proto.desc) ? Common.TextManager.Singleton.ParseAndFormat(_proto.desc) : String.Empty;
                theResult = true;
            }
        }
    }
}
