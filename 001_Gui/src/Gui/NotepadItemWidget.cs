/*
 * Renders one row of the notepad list and runs its actions. init stores a kind code and a data
 * object, switches to the matching page (mail, friend, enemy, news or blacklist), fills that page
 * and sizes the row; _updateTimers then draws the attack and revenge buttons. The row subscribes
 * to the server time event when constructed, so each tick lowers any positive stored attack
 * timeout by 1000 ms and redraws the countdown. updateStatus patches the stored data when a
 * matching online or attack-time status arrives. All buttons share one pressed handler that
 * branches on the sender; attacks pass through a same-group confirmation before a fight starts or
 * the revenge form opens.
 */
using System;
using System.Collections.Generic;
using Common;
using Geom2d;
using Command = Logic.ProtocolModels.NoteRemoveFriendRequestProtocolModel;
using Logic;
using Logic.Group;
using static GameCore;
using Logic.Mail;
using MailData = Logic.MailData;

namespace Gui
{
    public class NotepadItemWidget : Widget
    {
        // Item type
        public const int ITEM_TYPE_NONE = 0;
        /// <summary>
        /// Kind codes passed to init. Each non-zero code selects one page of _switchType;
        /// ITEM_TYPE_NONE matches no case, so init stores the data but changes no layout.
        /// </summary>
        public const int ITEM_TYPE_FRIEND = 1;
        public const int ITEM_TYPE_ENEMY = 2;
        public const int ITEM_TYPE_NEWS = 3;
        public const int ITEM_TYPE_MAIL = 4;
        public const int ITEM_TYPE_BLACKLIST = 5;

        // Height
        private const float MIN_HEIGHT = 140f;

        // BlackList background
        private const int BLACKLIST_BACKGROUND_SELECT = 1;
        /// <summary>
        /// Frame indices of the blacklist background image; selectBlackListItem and
        /// deselectBlackListItem swap between them to show or clear the highlight.
        /// </summary>
        private const int BLACKLIST_BACKGROUND_UNSELECT = 0;

        /// <summary>
        /// Holds one page per kind. init picks the page by name, and _initMail looks up its "mail"
        /// page by name to give it the computed row height.
        /// </summary>
        [BindWidget("switch_type")]
        private SwitchWidget _switchType;

        // News
        [BindWidget("image_news_bg")]
        private ImageWidget _imgNewsBg;
        [BindWidget("label_news_time")]
        private TextWidget _lblNewsTime;
        [BindWidget("label_news_title")]
        private TextWidget _lblNewsTitle;
        [BindWidget("label_news_desc")]
        private TextViewWidget _lblNewsDesc;

        // Friends
        [BindWidget("image_friend_bg")]
        private ImageWidget _imgFriendBg;
        [BindWidget("label_friend_level")]
        private TextWidget _lblFriendLevel;
        [BindWidget("label_friend_name")]
        private HintedTextWidget _lblFriendName;
        [BindWidget("label_friend_group")]
        private TextWidget _lblFriendGroup;
        [BindWidget("label_friend_desc")]
        private TextWidget _lblFriendDesc;
        [BindWidget("label_friend_status")]
        private TextWidget _lblFriendStatus;
        [BindWidget("button_friend_delete")]
        private ButtonWidget _btnFriendDelete;

        // Enemies
        [BindWidget("image_enemy_bg")]
        private ImageWidget _imgEnemyBg;
        [BindWidget("label_enemy_level")]
        private TextWidget _lblEnemyLevel;
        [BindWidget("label_enemy_name")]
        private HintedTextWidget _lblEnemyName;
        [BindWidget("label_enemy_group")]
        private TextWidget _lblEnemyGroup;
        [BindWidget("label_enemy_desc")]
        private TextWidget _lblEnemyDesc;
        [BindWidget("button_enemy_attack")]
        private ButtonWidget _btnEnemyAttack;
        [BindWidget("button_enemy_delete")]
        private ButtonWidget _btnEnemyDelete;

        // Mails
        [BindWidget("image_mail_bg")]
        private ImageWidget _imgMailBg;
        [BindWidget("label_mail_time")]
        private TextWidget _lblMailTime;
        [BindWidget("label_mail_desc")]
        private HintedTextWidget _lblMailDesc;
        [BindWidget("image_mail_icon")]
        private ImageWidget _imgMailIcon;
        [BindWidget("image_mail_lose")]
        private ImageWidget _imgMailLose;
        [BindWidget("image_mail_win")]
        private ImageWidget _imgMailWin;
        [BindWidget("button_mail_look")]
        private ButtonWidget _btnMailLook;
        [BindWidget("button_mail_fight")]
        private ButtonWidget _btnMailFight;
        [BindWidget("button_mail_revenge")]
        private ButtonWidget _btnMailRevenge;
        [BindWidget("button_mail_revenge_shild")]
        private ButtonWidget _btnMailRevengeShield;
        [BindWidget("button_mail_reply")]
        private ButtonWidget _btnMailReply;
        [BindWidget("button_studio")]
        private ButtonWidget _btnStudio;
        [BindWidget("button_concert_result")]
        private ButtonWidget _btnConcertRes;
        [BindWidget("button_gift_for_vip")]
        private ItemImageButton _btnGiftForVIP;       

        /// <summary>
        /// Both border images are resized to the same height as the mail background in _initMail.
        /// </summary>
        [BindWidget("image_mail_border_1")]
        private ImageWidget   _img_mail_border_1;
        [BindWidget("image_mail_border_2")]
        private ImageWidget _img_mail_border_2;
        /// <summary>
        /// Container of the mail look, fight and revenge buttons; _updateMailRevengeState moves its
        /// X by half of each gap left by hidden buttons.
        /// </summary>
        [BindWidget("fight_group")]
        private Widget _fight_group;

        //BlackList
        [BindWidget("label_bl_date")]
        private TextWidget _lblBlackListDate;
        [BindWidget("label_bl_name")]
        private TextWidget _lblBlackListName;
        [BindWidget("image_bl_bg")]
        private ImageWidget _imgBlackListBg;
        [BindWidget("touch_bl")]
        private TouchAreaWidget _touchBlackList;
        [BindWidget("button_bl_remove")]
        private ButtonWidget _btnBlackListRemove; 

        // Fields
        private int _type;
        /// <summary>
        /// The object given to init. _updateEnemyButtonsState and _updateMailButtonsState test its
        /// runtime class, while updateStatus and the button handler cast it according to _type.
        /// </summary>
        private object _data;
        /// <summary>
        /// Both are read from Config the first time a mail's revenge state is computed and are then
        /// reused for the life of the row. The timeout defaults to 86400 and is compared against
        /// the mail's age in seconds.
        /// </summary>
        private bool? _ignoreRevengeShield = null;
        private int? _revengeAttackTimeout = null;

        /// <summary>
        /// Shared by every row: the blacklist row that is currently highlighted, so a tap on
        /// another row can clear the old highlight; null when nothing is selected.
        /// </summary>
        public static NotepadItemWidget lastSelect = null; 

        /// <summary>
        /// Callback set by the owner; _linkResolver forwards link ids tapped in the mail text to
        /// it. Cleared on destroy.
        /// </summary>
        private Func<Strings.OpenFormLink, bool> _linkResolverHandler;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            // _OnConstructed dereferences the bound fields without null checks, so this proto must
            // supply every name used in the BindWidget attributes.
            ApplyProto("Notepad/NotepadItemWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Friends
            _btnFriendDelete.pressed += _buttonHandler;

            // Enemies
            _btnEnemyAttack.pressed += _buttonHandler;
            _btnEnemyDelete.pressed += _buttonHandler;

            // Mails
            _btnMailLook.pressed += _buttonHandler;
            _btnMailFight.pressed += _buttonHandler;
            _btnMailRevenge.pressed += _buttonHandler;
            _btnMailRevengeShield.pressed += _buttonHandler;
            _btnMailReply.pressed += _buttonHandler;
            _btnStudio.pressed += _buttonHandler;
            _btnConcertRes.pressed += _buttonHandler;
            _btnGiftForVIP.pressed += _buttonHandler;
			
			// BlackList
			_btnBlackListRemove.pressed += _buttonHandler;
            // Tapping a blacklist row toggles its highlight through _onTapBlackListItem; the
            // remove button goes through the shared handler.
            _touchBlackList.tapped += _onTapBlackListItem;

            // Subscribe for timeUpdate
            Logic.LogicSession.serverTimeEvent += onServerTime;

            // Routes taps on the mail text to _linkResolver, so form links embedded in the message
            // reach the owner's handler.
            _lblMailDesc.SetCustomRaizeHandler(_linkResolver);

        }

        /// <summary>
        /// Removes the server time subscription added in _OnConstructed. The event is static, so
        /// without this the delegate would keep the row alive and keep ticking its timers after
        /// destruction.
        /// </summary>
        protected override void _OnDestroy()
        {
            // Unsubscribe for timeUpdate
            Logic.LogicSession.serverTimeEvent -= onServerTime;

            _linkResolverHandler = null;

            base._OnDestroy();
        }

        public void SetLinkResolverHandler(Func<Strings.OpenFormLink, bool> handler)
        {
            _linkResolverHandler = handler;
        }

        /// <summary>
        /// Reads the "link" hint under the tap position. A positive value is cast to OpenFormLink
        /// and passed to the owner's handler, and the handler's answer is returned. A value of zero
        /// or below, or no handler set, returns false. The out action is None in every case.
        /// </summary>
        private bool _linkResolver(Vector pos, out HintedTextWidget.HintedAction hintedAction)
        {
            hintedAction = HintedTextWidget.HintedAction.None;
            int link = _lblMailDesc.GetHint(pos, "link");
            return link > 0 && _linkResolverHandler != null && _linkResolverHandler((Strings.OpenFormLink)link);
        }

        /// <summary>
        /// Must run before the row is shown; lastViewTime is used only by mail rows to mark newer
        /// mails. The direct casts throw if data is of another class than the type code expects.
        /// </summary>
        public void init(int type, object data, int lastViewTime)
        {
            _type = type;
            _data = data;

            switch(type)
            {
                case ITEM_TYPE_MAIL:
                    _switchType.Switch("mail");
                    _initMail((MailData) data, lastViewTime);
                    break;
                case ITEM_TYPE_FRIEND:
                    _switchType.Switch("friend");
                    _initFriend((NoteFriendData) data);
                    break;
                case ITEM_TYPE_ENEMY:
                    _switchType.Switch("enemy");
                    _initEnemy((NoteEnemyData) data);
                    break;
                case ITEM_TYPE_NEWS:
                    _switchType.Switch("news");
                    _initNews((News)data);
                    break;
                case ITEM_TYPE_BLACKLIST:
                    _switchType.Switch("blacklist");
                    _initBlackList((Chat.BlackList.Item)data);
                    break;
            }

            // Passing false draws the initial countdowns without decrementing any stored timer.
            _updateTimers(false);
        }

        /// <summary>
        /// Applies a pushed status object only when it fits this row's kind and carries this row's
        /// hero id; any other object is ignored. Friend rows show online, time since going offline,
        /// or "-" when the status is not valid. Enemy and mail rows copy the new attack timeout,
        /// and for mail also the shield end, then redraw.
        /// </summary>
        public void updateStatus(Object obj)
        {
            switch (_type)
            {
                // Friends
                case ITEM_TYPE_FRIEND:
                {
                    OnlineStatus os = obj as OnlineStatus;
                    NoteFriendData friend = _data as NoteFriendData;
                    if (os != null && friend != null && friend.hid == os.id)
                    {
                        if (os.isOnline())
                            _lblFriendStatus.Text = TextManager.Singleton.GetText("LABEL_ONLINE");
                        else if (os.isValid())
                            _lblFriendStatus.Text = TextHelper.formatTimeAgo(os.getOfflineTime());
                        else
                            _lblFriendStatus.Text = "-";
                    }
                    break;
                }
                // Enemies
                case ITEM_TYPE_ENEMY:
                {
                    AttackTimeStatus ats = obj as AttackTimeStatus;
                    NoteEnemyData enemy = _data as NoteEnemyData;
                    if (ats != null && enemy != null && enemy.hid == ats.id)
                    {
                        (_data as NoteEnemyData).atm = ats.atm;
                        _updateTimers(false);
                    }
                    break;
                }
                case ITEM_TYPE_MAIL:
                {
                    AttackTimeStatus ats = obj as AttackTimeStatus;
                    MailData mail = _data as MailData;
                    if (ats != null && mail != null && mail.data != null && mail.data.getOpponentHeroId() == ats.id)
                    {
                        mail.data.setAtm(ats.atm);
                        // A missing shield end becomes 0 here. _updateMailRevengeState then
                        // computes 0*1000 minus server time, which is negative, so no shield
                        // countdown is shown.
                        mail.data.setShet(ats.shet.GetValueOrDefault());
                        _updateTimers(false);
                    }
                    break;
                }
                // Black List
                case ITEM_TYPE_BLACKLIST:
                {
                    break;
                }
            }
        }

        private void _initMail(MailData data, int lastViewTime)
        {
            // Maps the mail colour code to a background frame: 0 gives 0, 1 gives 3, 2 and 3 give
            // 2, 4 gives 1. Any other code keeps whatever frame the image already had.
            switch(data.data.color)
            {
                case 0:
                    _imgMailBg.ImageFrame = 0;
                    break;
                case 2:
                case 3:
                    _imgMailBg.ImageFrame = 2;
                    break;
                case 4:
                    _imgMailBg.ImageFrame = 1;
                    break;
                case 1:
                    _imgMailBg.ImageFrame = 3;
                    break;
            }

            // The im flag wins and shows icon frame 1. Otherwise frame 2 marks mails stamped after
            // lastViewTime; for example tm 1005 with lastViewTime 1000 is marked, while tm 1000 or
            // earlier hides the icon.
            if(data.im)
            {
                _imgMailIcon.Visible = true;
                _imgMailIcon.ImageFrame = 1;
            }
            else if(data.tm > lastViewTime)
            {
                _imgMailIcon.Visible = true;
                _imgMailIcon.ImageFrame = 2;
            }
            else
            {
                _imgMailIcon.Visible = false;
            }

            // Fight result 1 shows the win image, 2 the lose image; 0 or any other value shows
            // neither.
            int fr = data.data.getFightResult();
            _imgMailWin.Visible = fr == 1;
            _imgMailLose.Visible = fr == 2;

            int battleId = data.data.getFightId();
            // The look button needs a battle id to fetch; the enemy attack button belongs to the
            // enemy page and is hidden here.
            _btnMailLook.Visible = battleId != 0;
            _btnEnemyAttack.Visible = false;

            // All three attack buttons start disabled, and the shield button starts with no
            // countdown text; _updateMailButtonsState below enables them from the stored timers.
            _btnMailFight.SetState(ButtonWidget.State.Disabled);
            _btnMailRevengeShield.SetState(ButtonWidget.State.Disabled);
            _btnMailRevenge.SetState(ButtonWidget.State.Disabled);
            _btnMailRevengeShield.Text = string.Empty;

            int opponentHeroId = data.data.getOpponentHeroId();
            // Fight is offered only for mails with a fight result and a known opponent.
            _btnMailFight.Visible = fr != 0 && opponentHeroId != 0;
            _updateMailButtonsState(false);

            // The text width depends on which buttons share the row: 956 for fight mails, 1200 for
            // hero messages and concerts, 1500 otherwise. _initVipDonateMailView may narrow it to
            // 1030 afterwards.
            if (fr != 0)
            {
                _lblMailDesc.Width = 956;
            }
            else if (data.data.mail is HeroMessage || data.data.mail is Logic.Mail.Concert)
            {
                _lblMailDesc.Width = 1200;
            }
            else
            {
                _lblMailDesc.Width = 1500;
            }

            _btnConcertRes.Visible = data.data.mail is Logic.Mail.Concert;
            _btnMailReply.Visible = data.data.mail is HeroMessage;
            _btnStudio.Visible = data.data.mail is HeroMessage;

            _initVipDonateMailView(data);

            // tm is in seconds and is scaled to milliseconds before conversion; the result is
            // treated as UTC and converted to the device's local zone before formatting.
            var m = Logic.LogicSession.UnixTimeToDateTime(System.Convert.ToDouble(data.tm*1000L));
            m = TimeZone.CurrentTimeZone.ToLocalTime(m);
            _lblMailTime.Text = m.ToString("dd.MM.yyyy HH:mm");

            // The message text and its attached items are set before the size measurement below,
            // so the measured height includes them.
            _lblMailDesc.Text = data.data.buildMsg();
            _lblMailDesc.setItems(data.data.getItems());

			// The mail page itself, resized below together with its contents.
			Widget child = _switchType.FindDescendantByName("mail");

            // Measures the wrapped text after the width and text are final, adding 20 of padding.
            // Hero messages get at least 240 with bottom-aligned text, others at least MIN_HEIGHT.
            // Example: text measuring 300 gives 320, which exceeds 240 and becomes the height.
            float neededHeight = _lblMailDesc.GetActualSize().Height + 20;
            float height = MIN_HEIGHT;
            if (data.data.mail is HeroMessage)
            {
                height = 240;
                _lblMailDesc.TextVertAlign = Graphics.VertAlign.BOTTOM;
            }
            if (neededHeight > height)
                height = neededHeight;
            // Background, text, both borders, the mail page and the row itself all take the same
            // height so the list lays this row out at the computed size.
            _imgMailBg.Height = height;
            _lblMailDesc.Height = height;
            _img_mail_border_1.Height = height;
            _img_mail_border_2.Height = height;
			child.Height = height;
            Height = height;
        }

        /// <summary>
        /// Shows the gift button only for a VipDonatedMail that can still take a gift and only when
        /// the configured short name resolves to a PresentProto; in every other case the button
        /// stays hidden. When shown, the text width becomes 1030, overriding the width set in
        /// _initMail.
        /// </summary>
        private void _initVipDonateMailView(MailData data)
        {
            VipDonatedMail mail = data.data.mail as VipDonatedMail;
            _btnGiftForVIP.Visible = false;
            if (mail == null || !mail.canSendGift())
                return;

            PresentProto proto = null; 
            string prName = Logic.GameData.getGiftForVIPShortName();
            if (!string.IsNullOrEmpty(prName))
            {
                proto = GameData.getItemProtoByName(prName) as PresentProto;
            }
            if (proto != null)
            {
                _btnGiftForVIP.setItem(proto);
                _btnGiftForVIP.Visible = true;
                _lblMailDesc.Width = 1030;
            }
                 
        }

        /// <summary>
        /// Rechecks canSendGift at press time. On both paths the button ends hidden, so it cannot
        /// be pressed again until init shows it anew.
        /// </summary>
        private void _trySendGiftForVIP(VipDonatedMail mail)
        {
            if (mail == null || !mail.canSendGift())
            {
                _btnGiftForVIP.Visible = false;
                return;
            }

            DonateVipForm.TrySendGiftForVIP(mail.id, mail.token);
            _btnGiftForVIP.Visible = false;
        }

        /// <summary>
        /// The group link falls back to "-" when the friend has no group name, and the description
        /// is cut to the label's width. The status stays "-" until updateStatus supplies one. The
        /// row takes the background height.
        /// </summary>
        private void _initFriend(NoteFriendData friend)
        {
            _lblFriendLevel.Text = friend.l.ToString();
            _lblFriendName.Text = Strings.BuildHeroLink(friend.n, friend.hid, 0);
            _lblFriendGroup.Text = friend.gn != null ? Strings.BuildGroupLink(friend.gn, friend.grId) : "-";
            TextHelper.truncateTextToWidth(friend.desc, (int)_lblFriendDesc.Width, _lblFriendDesc);
            _lblFriendStatus.Text = "-";
            Height = _imgFriendBg.Height;
        }

        /// <summary>
        /// Hides the mail fight buttons and shows the enemy attack button disabled;
        /// _updateEnemyButtonsState then enables it when the stored timeout is zero or below.
        /// </summary>
        private void _initEnemy(NoteEnemyData enemy)
        {
            _lblEnemyLevel.Text = enemy.l.ToString();
            _lblEnemyName.Text = Strings.BuildHeroLink(enemy.n, enemy.hid, 0);
            _lblEnemyGroup.Text = enemy.gn != null ? Strings.BuildGroupLink(enemy.gn, enemy.grId) : "-";
            TextHelper.truncateTextToWidth(enemy.desc, (int)_lblEnemyDesc.Width, _lblEnemyDesc);
            Height = _imgEnemyBg.Height;

            // Disable mail buttons
            _btnMailFight.Visible = false;
            _btnMailRevenge.Visible = false;
            _btnEnemyAttack.Visible = true;

            _btnEnemyAttack.SetState(ButtonWidget.State.Disabled);
            _updateEnemyButtonsState(false);
        }

        /// <summary>
        /// Decides which of the two revenge buttons to show and enable, and sets the shield
        /// countdown text; it runs on init and on every timer tick.
        /// </summary>
        private void _updateMailRevengeState(MailData data)
        {
            if (data == null || data.data == null)
                return;

            // Read once and cached in fields, so a later config change does not affect a row that
            // already computed its state.
            if (!_ignoreRevengeShield.HasValue)
                _ignoreRevengeShield = Config.GetValue(ConfigParam.MIRROR_IS_RETURN_ATTACK, false);

            if (!_revengeAttackTimeout.HasValue)
                _revengeAttackTimeout = Config.GetValue(ConfigParam.MIRROR_REVENGE_ATTACK_TIMEOUT, 86400);

            int opponentHeroId = data.data.getOpponentHeroId();

            int battleResult = data.data.getFightResult();
            bool? youAttacker = data.data.isYouAttacker();

            // revenge is disabled for expired messages
            bool isExpiredMsg = (int)(GameCore.LogicSession.serverTimeL / 1000L) - data.tm > _revengeAttackTimeout.Value;

            // Revenge needs a mail no older than the timeout, a lost fight (result 2) where you
            // were not the attacker, and permission from your group. Example: with timeout 86400,
            // a mail stamped 90000 seconds before server time is expired.
            bool revengeEnabled = !isExpiredMsg && 
                                  battleResult == 2 &&
                                  youAttacker.HasValue && youAttacker.Value == false && 
                                  GameData.heroGroup.CanRevenge(opponentHeroId);

            bool ignoreRevengeAttackShield = false;
            bool ignoreShield = _ignoreRevengeShield.Value;

            // The opponent's shield end is in seconds and server time in milliseconds. When
            // shields are not ignored and revenge is enabled, a shield end of 1000 with server
            // time 999500 leaves 500 ms, so the shield button shows a countdown, in bold because
            // it is within 60000 ms.
            long? shet = data.data.getShet() != null ? (long?)data.data.getShet().Value : null;
            if (!ignoreShield && revengeEnabled && shet != null)
            {
                long shetTimeout = shet.GetValueOrDefault()*1000 - GameCore.LogicSession.serverTimeL;
                ignoreRevengeAttackShield = shetTimeout >= 0;

                if (shetTimeout >= 0)
                {
                    string timeText = TextHelper.MakeTimeDiff(shetTimeout, true, shetTimeout <= 60000);
                    _btnMailRevengeShield.Text = timeText;
                }
            }

            if (!ignoreRevengeAttackShield)
                _btnMailRevengeShield.Text = string.Empty;
            
            // When revenge is enabled exactly one button is shown: plain revenge when there is no
            // active shield or shields are ignored, the shield button otherwise. Both are hidden
            // when revenge is disabled.
            _btnMailRevenge.Visible = revengeEnabled && (!ignoreRevengeAttackShield || ignoreShield);
            _btnMailRevengeShield.Visible = revengeEnabled && ignoreRevengeAttackShield && !ignoreShield;
            
            _btnMailRevenge.SetState(revengeEnabled && (!ignoreRevengeAttackShield || ignoreShield) 
                                     ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

            _btnMailRevengeShield.SetState(revengeEnabled && ignoreRevengeAttackShield && !ignoreShield 
                                           ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

            // square _fight_group
            float fb_width0 = _fight_group.X;
            // The group's offset is half the revenge-to-fight spacing when both revenge buttons
            // are hidden, plus half the fight-to-look spacing when fight is hidden; it is 0 when
            // all remain visible. X is written only when it changes.
            int fb_width = 0;
            if (!_btnMailRevenge.Visible && !_btnMailRevengeShield.Visible)
            {
                fb_width = (int)((_btnMailRevenge.X - _btnMailFight.X)/2);
            }
            if (!_btnMailFight.Visible)
            {
                fb_width += (int)((_btnMailFight.X - _btnMailLook.X)/2);
            }
            if (fb_width0 != fb_width)
            {
                _fight_group.X = fb_width;
            }
        }

        /// <summary>
        /// Grows or shrinks the background and the text box by the gap between the measured text
        /// height and the box height, then gives the row the background height.
        /// </summary>
        private void _initNews(News news)
        {
            DateTime dt = Logic.LogicSession.UnixTimeToDateTime(System.Convert.ToDouble(news.date));
            _lblNewsTime.Text = TextHelper.formatDate(dt, "dd.MM.yyyy");
            _lblNewsTitle.Text = TextManager.Singleton.GetText(news.GetHeader());
            _lblNewsDesc.Text = TextManager.Singleton.GetText(news.GetBody());

            float diff = _lblNewsDesc.GetActualSize().Height - _lblNewsDesc.Height;
            _imgNewsBg.Height += diff;
            _lblNewsDesc.Height += diff;

            Height = _imgNewsBg.Height;
        }

        /// <summary>
        /// Clears any highlight first so the row starts unselected, whatever frame the image had
        /// before.
        /// </summary>
        private void _initBlackList(Chat.BlackList.Item item)
        {
            deselectBlackListItem();
            _lblBlackListDate.Text = TextHelper.formatDate(item.date, "dd.MM.yyyy");
            _lblBlackListName.Text = item.name;
			Height = _imgBlackListBg.Height;
        }

        //----------------------------------------------------------------------
        // Handlers
        //----------------------------------------------------------------------
        /// <summary>
        /// Обработает все кнопки, для этого один обработчик
        /// </summary>
        private void _buttonHandler(ButtonWidget button)
        {
            // Sends the removal query with the friend's hero id; the row itself is not removed
            // here.
            if (button == _btnFriendDelete)
            {
                Command cmd = new Command();
                cmd.friendId = (_data as NoteFriendData).hid;
                GameCore.NetworkClient.SendQuery("note.remf", cmd);
            }

            else if (button == _btnEnemyDelete)
            {
                Logic.ProtocolModels.NoteRemoveEnemyRequestProtocolModel cmd = new Logic.ProtocolModels.NoteRemoveEnemyRequestProtocolModel();
                cmd.enemyId = (_data as NoteEnemyData).hid;
                GameCore.NetworkClient.SendQuery("note.reme", cmd);
            }

            else if (button == _btnMailFight)
            {
                MailData mail = _data as MailData;

                if (mail != null && mail.data != null)
                {
                    int opponentHeroId = mail.data.getOpponentHeroId();

                    // Fight needs a known opponent and a stored timeout that is null or zero or
                    // below. A positive timeout shows the defended-timeout error instead.
                    if (opponentHeroId != 0)
                    {
                        long? atm = mail.data.getAtm();

                        if (atm.GetValueOrDefault() <= 0)
                        {
                            _checkGroupAndAttack(opponentHeroId, false, 0, _fight);
                        }
                        else
                        {
                            MessageForm.ErrorByCode(eErrors.BATTLE_DEFENDED_TIMEOUT);
                        }
                    }
                }
            }

            else if (button == _btnEnemyAttack)
            {    
                // Unlike the mail path, a null timeout here counts as not ready and shows the
                // error; only a known timeout of zero or below starts an attack.
                NoteEnemyData data = (NoteEnemyData) _data;
                if (data.atm != null && !(data.atm.Value > 0))
                {
                    _checkGroupAndAttack(data.hid, false, 0, _fight);
                }
                else
                {
                    MessageForm.ErrorByCode(eErrors.BATTLE_DEFENDED_TIMEOUT);
                }
            }

            else if (button == _btnMailLook)
            {
                // Fetches the recorded battle by the id the mail carries.
                BattleHandler.getBattleFromServer((_data as MailData).data.getFightId());
            }

            else if (button == _btnMailRevenge)
            {
                // Rechecks eligibility without the expiry test. The shield checked here is the
                // player's own hero shield. With the ignore-shield config on, it goes straight to
                // revenge. Otherwise an active own shield asks for confirmation showing the
                // remaining time, and accepting passes ignoreShield true.
                bool validShield = false;
                bool ignoreShield = false;

                MailData mail = _data as MailData;
                int opponentHeroId = mail.data.getOpponentHeroId();
                int battleId = mail.data.getFightId();

                int battleResult = mail.data.getFightResult();
                bool? youAttacker = mail.data.isYouAttacker();
                bool revengeEnabled = battleResult == 2 && youAttacker.HasValue && youAttacker == false;

                long unixTime = Logic.GameData.hero.shieldExpireTime * 1000L - GameCore.LogicSession.serverTimeL;
                ignoreShield = unixTime > 0;

                if (revengeEnabled && GameData.heroGroup.CanRevenge(opponentHeroId))
                {
                    if (_ignoreRevengeShield.GetValueOrDefault())
                    {
                        _checkGroupAndAttack(opponentHeroId, false, battleId, _revenge);
                    }
                    else if (!validShield)
                    {
                        if (ignoreShield)
                        {
                            bool isBoldTime = unixTime <= 60000;
                            MessageForm.Warning().setMessageText("TEXTID_REVENGE_HERO_SHIELD", new object[] { FormattedText.getBold(TextHelper.MakeTimeDiff(unixTime, true, isBoldTime))})
                                                 .setAction((ok) =>
                                                    {
                                                        if (ok) _checkGroupAndAttack(opponentHeroId, true, battleId, _revenge);
                                                    }, "NOTES_ATTACK");
                        }
                        else
                        {
                            _checkGroupAndAttack(opponentHeroId, false, battleId, _revenge);
                        }
                    }
                }
            }

            else if (button == _btnMailRevengeShield)
            {
                // The shield variant only warns that the enemy is shielded; no attack is started.
                MessageForm.Warning("TEXTID_REVENGE_ENEMY_SHIELD");
            }

            else if (button == _btnMailReply)
            {
                // Opens a new mail addressed to the sender's name and hero id.
                HeroMessage mail = (_data as MailData).data.mail as HeroMessage;
                NewMailForm.show(mail.n, mail.hid);
            }

            else if (button == _btnStudio)
            {
                HeroMessage mail = (_data as MailData).data.mail as HeroMessage;
                StudioForm.Spawn(mail.hid);
            }

            else if (button == _btnConcertRes)
            {
                // Shows the concert results only when the mail really is a concert mail.
                Logic.Mail.Concert concertMail = (_data as MailData).data.mail as Logic.Mail.Concert;
                if( concertMail != null ) {
                    ResultsForm.show(concertMail.id, false);
                }
            }
			
			else if (button == _btnBlackListRemove)
            {
                // Removes the entry by the name shown in the label, from the local list and on the
                // chat server, then rebuilds the notepad's blacklist when the notepad form is
                // open.
                string login = _lblBlackListName.Text;
                ChatClient.blackList.del(login);
                ChatClient.SendDelFromBlackList(login);
                NotepadForm notepad = NotepadForm.Get();
                if (notepad != null)
                {
                    notepad.initBlackList();
                }
            }

            else if (button == _btnGiftForVIP)
            {
                // Passes the mail on; _trySendGiftForVIP handles a null mail by just hiding the
                // button.
                VipDonatedMail mail = (_data as MailData).data.mail as VipDonatedMail;
                _trySendGiftForVIP(mail);
            }

        } // _buttonHandler()

        /// <summary>
        /// When the opponent belongs to your group, a warning naming that member asks for
        /// confirmation and the handler runs only on OK; otherwise the handler runs at once. A null
        /// handler does nothing.
        /// </summary>
        private void _checkGroupAndAttack(int opponentHeroId, bool ignoreShield, int battleId, Action<int, bool, int> handler)
        {
            if (handler == null)
                return;

            GroupMemberData member = null;
            if (GameData.heroGroup.isYourGroupMember(opponentHeroId, ref member))
            {
                MessageForm.Warning().setMessageText("STUDIO_LABEL_SAME_GROUP_ATTACK_WARNING", new object[] { FormattedText.getBold(member.n)})
                                     .setAction((ok) => 
                                         { 
                                             if (ok) handler(opponentHeroId, ignoreShield, battleId); 
                                         }, "STUDIO_HINT_ATTACK_HERO");

            }
            else
	        {
                handler(opponentHeroId, ignoreShield, battleId);
            }
        }

        /// <summary>
        /// Has the shape of the attack callback so it can go through _checkGroupAndAttack; only the
        /// opponent id is passed to the fight, with false as its flag.
        /// </summary>
        private void _fight(int opponentId, bool b, int i)
        {
            BattleHandler.fight(opponentId, false);
        }

        /// <summary>
        /// Opens the revenge form through HaltForm.Visualize with the opponent, shield flag and
        /// battle id it was given.
        /// </summary>
        private void _revenge(int opponentId, bool ignoreShield, int battleId)
        {
            HaltForm.Visualize(delegate 
            { 
                RevengeForm.show(opponentId, ignoreShield, battleId); 
            });
            
        }

        public void selectBlackListItem()
        {
            _imgBlackListBg.ImageFrame = BLACKLIST_BACKGROUND_SELECT;
        }

        public void deselectBlackListItem()
        {
            _imgBlackListBg.ImageFrame = BLACKLIST_BACKGROUND_UNSELECT;
        }

        /// <summary>
        /// Clears the previous highlight, then either ends the selection when this row was the
        /// selected one or makes this row the selected one. Example: tap A selects A; tap B clears
        /// A and selects B; tap B again leaves nothing selected.
        /// </summary>
        private void _onTapBlackListItem(TouchAreaWidget widget)
        {
            if (widget == _touchBlackList)
            {
                if (lastSelect != null)
                {
                    lastSelect.deselectBlackListItem();
                }

                if (this == lastSelect)
                {
                    lastSelect = null;
                }
                else
                {
                    lastSelect = this;
                    selectBlackListItem();
                }
            }
        }//  _onTapBlackListItem()

        /// <summary>
        /// Runs on every server time event and counts the stored timers down by one tick.
        /// </summary>
        private void onServerTime(DateTime time)
        {
            _updateTimers(true);
        }

        /// <summary>
        /// With tickTime true, positive stored timeouts drop by 1000 ms; with false the buttons are
        /// only redrawn. Each helper checks the class of _data, so only the matching kind does any
        /// work.
        /// </summary>
        protected void _updateTimers(bool tickTime)
        {
            _updateEnemyButtonsState(tickTime);
            _updateMailButtonsState(tickTime);
        }

        private void _updateEnemyButtonsState(bool tickTime)
        {
            if (!(_data is NoteEnemyData))
                return;

            NoteEnemyData data = (NoteEnemyData)_data;
            _updateEnemyAttackState(data, tickTime);
        }

        private void _updateMailButtonsState(bool tickTime)
        {
            if (!(_data is MailData))
                return;

            MailData data = (MailData)_data;
            _updateMailAttackState(data, tickTime);
            _updateMailRevengeState(data);
        }

        /// <summary>
        /// A null timeout clears the text and leaves the fight button in its current state. A
        /// positive timeout is lowered on ticks, clamped at 0 and written back; for example 1500
        /// becomes 500, then 0 over two ticks. The button is enabled at 0 or below, and the
        /// countdown is bold within the last 60000 ms.
        /// </summary>
        private void _updateMailAttackState(MailData data, bool tickTime)
        {
            if (data == null || data.data == null)
                return;

            if (data.data.getAtm() == null)
            {
                _btnMailFight.Text = string.Empty;
                return;
            }

            long atm = data.data.getAtm().GetValueOrDefault();
            if (atm > 0)
            {
                if (tickTime) atm -= 1000;

                if (atm < 0) atm = 0;

                data.data.setAtm(atm);
            }

            _btnMailFight.SetState(atm <= 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            if (atm > 0)
            {
                bool isBoldTime = atm <= 60000;
                string s = TextHelper.MakeTimeDiff(atm, true, isBoldTime);
                _btnMailFight.Text = s;
            }
            else
            {
                _btnMailFight.Text = string.Empty;
            }
        }

        /// <summary>
        /// Works like the mail variant but changes the nullable atm field on the enemy data
        /// directly. A null value clears the text and keeps the button's current state; otherwise
        /// ticks count it down to 0, at which point the button is enabled and the text cleared.
        /// </summary>
        private void _updateEnemyAttackState(NoteEnemyData data, bool tickTime)
        {
            if (data == null)
                return;

            if (data.atm == null)
            {
                _btnEnemyAttack.Text = string.Empty;
                return;
            }

            if (data.atm != null && data.atm.Value > 0)
            {
                if (tickTime) data.atm -= 1000;

                if (data.atm != null && data.atm.Value < 0)
                    data.atm = 0;
            }

            _btnEnemyAttack.SetState(data.atm != null && data.atm.Value<= 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

            if (data.atm != null && data.atm.Value > 0)
            {
                bool isBoldTime = data.atm != null && data.atm.Value <= 60000;
                string s = TextHelper.MakeTimeDiff(data.atm.GetValueOrDefault(), true, isBoldTime);
                _btnEnemyAttack.Text = s;
            }
            else
            {
                _btnEnemyAttack.Text = string.Empty;
            }
        }
    }
}
