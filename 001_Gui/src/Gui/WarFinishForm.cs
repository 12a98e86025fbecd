/*
 * Displays the result of a finished group war, with its rewards and an optional social share. Show
 * reuses an open WarFinishForm if one exists, otherwise it spawns one. initShow then paints the
 * win or lose state, both groups' war points and info, and a reward line built from finishWarData,
 * or from the hero's member record when finishWarData is null. When the hero won and finishWarData
 * holds a reward, the OK button turns into a share button that fetches a produce token, publishes
 * to social networks and then shows reward effects. While the form is open it listens for hero
 * updates to refresh the buy war points panel, and Hide destroys the constructed instances.
 */
using System;
using System.Collections.Generic;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
	public class WarFinishForm : DialogForm 
	{
        public const int MAX_GROUP_NAME_SIZE = 150;

		[BindWidget("anchor_main")]
		private ResizerWidget _anchorMain;
		[BindWidget("button_ok")] 
		private ButtonWidget btnOk;
		[BindWidget("label_title")] 
		private TextWidget lblTitle;
		[BindWidget("statecomp_result")] 
		private Widget resultComp;
		[BindWidget("panel_reward")] 
		private Widget panelReward;
		[BindWidget("label_reward")]  
		private TextWidget lblReward;
		[BindWidget("panel_discount")] 
		private Widget panelDiscount;
		[BindWidget("panel_social")] 
		private Widget panelSocial;
		[BindWidget("line_social")] 
		private ImageWidget lineSocial;		
		[BindWidget("label_social_reward")] 
		private TextWidget lblSharingReward;
		[BindWidget("panel_buy_ringstones")] 
		private Widget panelBuyWarpoints;
		[BindWidget("button_buy")] 
		private ButtonWidget btnBuyWarpoints;		
		[BindWidget("icon_result_win")] 
		private ImageWidget iconResultWin;
		[BindWidget("icon_result_lose")]
		private ImageWidget iconResultLose;
		[BindWidget("reward_bg_text")]
		private AnchorWidget _rewardBgTextArea;
		
		[BindWidget("groupInfoLeft")]
		private GroupInfoWidget groupInfoLeft;
		
		[BindWidget("groupInfoRight")]
		private GroupInfoWidget groupInfoRight;
				
		[BindWidget("warPointsLeft")]
		private WarPointsBarWidget warPointsLeft;
		
		[BindWidget("warPointsRight")]
		private WarPointsBarWidget warPointsRight;

		[BindWidget("button_close")]
		private ButtonWidget btnClose;

		// State
		private bool _isSharing;
		private string _finishToken = string.Empty;

		public WarFinishForm() : base() 
		{	

		}
		
		/// <summary>
		/// Because an open form is reused, initShow can run more than once on the same instance,
		/// while its button handlers are wired only once in _OnConstructed.
		/// </summary>
		public static void Show(Logic.WarInfoData warInfo, Logic.ProtocolModels.PartialGroupWarFinishedProtocolModel finishWarData)
		{		
			WarFinishForm windows = Form.Query(form => {
				return form is WarFinishForm;
			}) as WarFinishForm;
			
			if (windows == null)
				windows = Widget.Spawn<WarFinishForm>();

			if (windows != null)
				windows.initShow(warInfo, finishWarData);
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Group/War/WarFinishForm");		
		}

         protected override void _OnConstructed()
         {
             base._OnConstructed();

             groupInfoLeft.groupNameTapHandler += _OnGroupNameTap;
             groupInfoRight.groupNameTapHandler += _OnGroupNameTap;

			// Places the four panels under _anchorMain, whose UpdateSize is called after their
			// visibility is set in initShow and in onHeroUpdate.
			_anchorMain.AddWidget(panelBuyWarpoints);
			_anchorMain.AddWidget(panelDiscount);
			_anchorMain.AddWidget(panelReward);
			_anchorMain.AddWidget(panelSocial);

			initComponents();
			initData();	

			Audio.SoundManager.PlayRandomChestOpenSound();
         }
		
         private void _OnGroupNameTap(HintedTextWidget.HintedAction hintedAction)
         {
             this.Destroy();
         }

		protected override void _OnDestroy()
		{
			// Removes the listener that initData added, so a destroyed form stops handling
			// HERO_UPDATE.
			GameData.hero.removeEventListener(GameEvent.HERO_UPDATE, onHeroUpdate);
			base._OnDestroy();
		}

		protected void initData()
		{
			GameData.hero.addEventListener(GameEvent.HERO_UPDATE, onHeroUpdate);
		}

		protected void initShow(Logic.WarInfoData warInfo, Logic.ProtocolModels.PartialGroupWarFinishedProtocolModel finishWarData)
		{
			bool isWin = warInfo.isWin();
			
			// The result colors, the icons, the war point bars and the group info are filled only
			// when the result component is bound.
			if (resultComp != null) {
				setWarResultBackground(isWin);
				setWarResultIcon(isWin);
				
				Logic.GroupWarInfoData groupInfoLeftData = warInfo.yourGroup;
				Logic.GroupWarInfoData groupInfoRightData = warInfo.otherGroup;
				if ((warPointsLeft != null) && (groupInfoLeftData != null)) {
					warPointsLeft.setWarPointsValue(groupInfoLeftData.coins, groupInfoLeftData.coinsMax);
				}

				if ((warPointsRight != null) && (groupInfoRightData != null)) {
					warPointsRight.setWarPointsValue(groupInfoRightData.coins, groupInfoRightData.coinsMax);
				}
				
				updateEmblems(warInfo);
			}

			panelDiscount.Visible = isWin;

			int moneyReward = 0;
			int warCoins = 0;
			int groupBonusWarCoins = 0;
			int heroBonusWarCoins = 0;
		
			Logic.GroupWarMemberData heroGrMemberData = warInfo.getMemeber(GameData.hero.id);
			// finishWarData takes priority over the member record. Its warCoins is a total that
			// includes both bonuses, so the base is the remainder: a total of 10 with a group
			// bonus of 3 and a hero bonus of 2 shows 5 base coins.
			if (finishWarData != null) {
				moneyReward = finishWarData.money;
				warCoins = finishWarData.warCoins - finishWarData.groupBonusCoins - finishWarData.heroBonusCoins;
				groupBonusWarCoins = finishWarData.groupBonusCoins;
				heroBonusWarCoins = finishWarData.heroBonusCoins;
			}
			else if (heroGrMemberData != null) {
				moneyReward = heroGrMemberData.money;
				warCoins = heroGrMemberData.loot;
				// Fallback loot is capped at the number of members in your group, so loot 7 with 5
				// members shows 5.
				if (warCoins > warInfo.yourMembers.Count) {
					warCoins = warInfo.yourMembers.Count;
				}
				groupBonusWarCoins = heroGrMemberData.gbonus;
				heroBonusWarCoins = heroGrMemberData.hbonus;
			}
			
			bool hasReward = (moneyReward > 0 || warCoins > 0 || groupBonusWarCoins > 0 || heroBonusWarCoins > 0);

			if (panelReward != null)
				panelReward.Visible = hasReward;

			// Builds a single line: bold money and base coins joined by a space, then each bonus
			// in bold followed by its smaller caption. A bonus gets the prefix " +" when an
			// earlier coin part is present, a plain space when only money comes before it, and no
			// prefix when it comes first. For example, money 100, coins 5 and a group bonus of 3
			// give "100 5 +3" with icons and the caption.
			if (hasReward) {
				string moneyRewardText = moneyReward > 0 ? moneyReward +  GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM) : string.Empty;
				string warCoinsText = (warCoins > 0 ? warCoins + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, Logic.GameRender.IconSize.MEDIUM) : string.Empty);
				if (!string.IsNullOrEmpty(warCoinsText))
					moneyRewardText += (!string.IsNullOrEmpty(moneyRewardText) ? " " : string.Empty) + warCoinsText;
				if (!string.IsNullOrEmpty(moneyRewardText))
					moneyRewardText = FormattedText.getBold(moneyRewardText);
				
				string groupBonusWarCoinsText = (groupBonusWarCoins > 0 ? groupBonusWarCoins + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, Logic.GameRender.IconSize.MEDIUM) : string.Empty);
				if (!string.IsNullOrEmpty(groupBonusWarCoinsText)) {
					string space = string.Empty;
					if (!string.IsNullOrEmpty(moneyRewardText))
						space = !string.IsNullOrEmpty(warCoinsText) ? " +" : " ";
					moneyRewardText += FormattedText.getBold(space + groupBonusWarCoinsText) + " " + FormattedText.changeFontSize(TextManager.Singleton.GetText("MAIL_WAR_FINISH_REWARD_EXTRA"), -4);
				}
				
				string heroBonusWarCoinsText = (heroBonusWarCoins > 0 ? heroBonusWarCoins + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, Logic.GameRender.IconSize.MEDIUM) : string.Empty);
				if (!string.IsNullOrEmpty(heroBonusWarCoinsText))
				{
					string space = string.Empty;
					if (!string.IsNullOrEmpty(moneyRewardText))
						space = (!string.IsNullOrEmpty(warCoinsText) || !string.IsNullOrEmpty(groupBonusWarCoinsText))? " +" : " ";
					moneyRewardText += FormattedText.getBold(space + heroBonusWarCoinsText) + " " + FormattedText.changeFontSize(TextManager.Singleton.GetText("MAIL_WAR_FINISH_REWARD_EXTRA_CAR"), -4);
				}

				if (lblReward != null)
				{
					// The text is measured at a width large enough not to wrap. If it is wider
					// than the label, the background grows to the measured width plus 10 on each
					// side, so 300 measured against a 250 label gives 320.
					const float WIDTH_NO_SIZELIMIT = 999.0f;
					const float SIDE_PADDING = 10.0f;

					_rewardBgTextArea.UpdateView(true);
					lblReward.Text = moneyRewardText;
					Geom2d.Size actualSize = lblReward.GetActualSize(WIDTH_NO_SIZELIMIT);
					if (actualSize.Width > lblReward.Width)
					{
						_rewardBgTextArea.Width = actualSize.Width + (SIDE_PADDING * 2);
					}
				}
			}
			// Sharing needs a reward, a win and finishWarData; the token stored here is the one
			// onOk sends.
			_isSharing = (hasReward && isWin && finishWarData != null);
			if (_isSharing) {
				if (finishWarData.shareReward != null) {
					string socialReward = SharingRewardForm.BuildShareReward(finishWarData.shareReward);
					if (lblSharingReward != null && !string.IsNullOrEmpty(socialReward)) {
						lblSharingReward.Text = socialReward;
					}
				}
				_finishToken = finishWarData.shareToken;		
			}

			if (panelSocial != null)
				panelSocial.Visible = _isSharing;

			string okBtnText = _isSharing ? TextManager.Singleton.GetText("BUTTON_SHARE_TEXT") : TextManager.Singleton.GetText("LABEL_OK");
			if (btnOk != null)
				btnOk.Text = okBtnText;

			// The buy panel's visibility is set before UpdateSize, so the final layout takes it
			// into account.
			updateBuyWarcoinsPanel();

			_anchorMain.UpdateSize();
		}

		private void updateBuyWarcoinsPanel()
		{
			if (panelBuyWarpoints != null) {
				// The buy panel and the social separator line are shown or hidden together.
				bool active = GameData.notificationData.buyWarcoinsActive();
				panelBuyWarpoints.Visible = active;
				lineSocial.Visible = active;
			}
		}

		private void updateEmblems(Logic.WarInfoData warInfo)
		{
			if (warInfo != null)
			{
				if (groupInfoLeft != null && warInfo.yourGroup != null)
				{
					groupInfoLeft.init(warInfo.yourGroup.name, warInfo.yourGroup);
				}

				if (groupInfoRight != null && warInfo.otherGroup != null)
				{
					groupInfoRight.init(warInfo.otherGroup.name, warInfo.otherGroup);
				}
			}
		}

		protected void setWarResultIcon(bool isWin) 
		{
			iconResultWin.Visible = isWin;
			iconResultLose.Visible = !isWin;		
		}

		/// <summary>
		/// Tints every child of the result component tagged colorize with the win color or the lose
		/// color; each such child is cast to ImageWidget.
		/// </summary>
		protected void setWarResultBackground(bool isWin) 
		{
			IList<Widget> result = resultComp.SelectChildrenByTag("colorize");
			if (result == null)
				return;
			const uint WIN_COLOR = 0xA8EF6D;
			const uint LOSE_COLOR = 0xFA6C5D;
			foreach (Widget imageWidget in result) {
				(imageWidget as ImageWidget).ImageColor = Common.Convert.ToColor(isWin ? WIN_COLOR : LOSE_COLOR);
			}
		}

		/// <summary>
		/// Runs once from _OnConstructed, so these handlers are not added again when Show reuses
		/// the form.
		/// </summary>
		protected void initComponents()
		{
			if (btnOk != null)
				btnOk.pressed += new System.Action<ButtonWidget>(onOk);

			if (btnClose != null) {
				btnClose.pressed += new System.Action<ButtonWidget>((btn) => {
					Destroy();
				});
			}
			if (lblTitle != null)
				lblTitle.Text = TextManager.Singleton.GetText("GROUP_TAB_WAR");
			if (panelBuyWarpoints != null && btnBuyWarpoints != null) {
				btnBuyWarpoints.pressed += new System.Action<ButtonWidget>(onBuyWarpoints);
				btnBuyWarpoints.Text = TextManager.Singleton.GetText("WAR_FINISH_BUY_WARPOINTS_FOR_RUBIES");
			}
		}

		private void onBuyWarpoints(ButtonWidget button)
		{
			Widget.Spawn<BuyWarPointsForm>();
		}

		/// <summary>
		/// In share mode the form stays open and the button is disabled, so further presses send no
		/// second request; onSharingToken carries on when the query answers.
		/// </summary>
		private void onOk(ButtonWidget obj)
		{
			if (_isSharing) {
				GetProduceTokenRequestProtocolModel model = new GetProduceTokenRequestProtocolModel();
				model.tokenId = _finishToken;
				ClientMsg msg = GameCore.NetworkClient.SendQuery("get.produce_token", model, true);
				if (msg != null)
					msg.addEventListener(onSharingToken);
				obj.SetState(ButtonWidget.State.Disabled);
			}
			else
				Destroy();
		}
		
		/// <summary>
		/// On a successful answer, publishes a WAR share with the returned token to all social
		/// networks. Each network that reports success requests the reward for that token, and the
		/// second callback shows protocol.reward through the reward effects form. A failed query or
		/// any other event does nothing.
		/// </summary>
		private bool onSharingToken(Event evt)
		{
			NetworkQueryEvent queryEvt = evt as NetworkQueryEvent;
			if (queryEvt != null) {
				ClientMsg msg = queryEvt.owner as ClientMsg;
				if (queryEvt.isSuccess) {
					PartialSessionTokenProtocolModel protocol = msg.GetModel<PartialSessionTokenProtocolModel>();
					if (protocol != null) {
						SocialPublishData socialData = new SocialPublishData(SocialPublishData.ShareType.WAR, null, protocol.tokenId);
						SocialApi.PublishToAll(socialData,
						(SocialApi.SocialID id, bool result) => {
							if (result)
								Social.PublishUtil.RequestReward(protocol.tokenId, "1", SocialApi.InstanceOf(id).GetOwnerUserData());
						},
						()=>{
							_showReward(protocol.reward);
						});
					}
				}
			}
			return true;
		}
		
		private void _showReward(SharedMessageRewardProtocolModel socialReward) 
		{
			RewardEffectsForm.ShowRewardEffects().SetReward(RewardData.CombineReward(null, socialReward));
		}

		/// <summary>
		/// On each hero update, refreshes the buy panel's visibility and lays out _anchorMain
		/// again.
		/// </summary>
		private bool onHeroUpdate(Event evt)
		{
			updateBuyWarcoinsPanel();
			if (_anchorMain != null)
				_anchorMain.UpdateSize();
			return false;
		}

		/// <summary>
		/// Destroys every open WarFinishForm whose age is Constructed and leaves the others in
		/// place.
		/// </summary>
		public static void Hide()
		{
			Form.ForEach(form => {
				WarFinishForm window = form as WarFinishForm;
				if (window != null && window.GetAge() == Widget.Age.Constructed)
					window.Destroy();
			});
		}
	}
}
