/*
 * Left-panel button shown while buying war coins is active. Pressing it opens the result form for
 * the hero group's first war-history entry, first loading the group's war history and that war's
 * info from the server when they aren't cached. The label counts down to the end of the sale.
 */
using UnityEngine;
using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui.Hud
{
	[TypeName("BuyWarcoins")]
	public class BuyWarcoinsButtonWidget : LeftPartBonusButton
	{
		public BuyWarcoinsButtonWidget() : base()
		{}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Hud/BuyWarcoinsButtonWidget");
		}
		
		protected override bool _visibilityCheck()
		{
			return GameData.notificationData.buyWarcoinsActive();
		}
		
		protected override void _HandleActionButtonPress(ButtonWidget actionButton)
		{
			base._HandleActionButtonPress(actionButton);
			
			if (GameData.heroGroup != null)
			{
				// War history is requested together with group info, and the reply handler opens
				// the window only on success; a hero without a group gets no action.
				if (GameData.heroGroup.warHistory == null)
				{
					GroupInfoRequestProtocolModel model = new GroupInfoRequestProtocolModel()
						{
							id = GameData.heroGroup.id,
							warHistory = true,
							info = true,
						};
					GameCore.NetworkClient.SendQuery("group.info", model, true, 10).addEventListener(_onGroupInfo);
				}
				else
					 _showWarcoinsWindow();
			}
		}
		
		protected override void _HandleHintAreaHold(TouchAreaWidget hintArea)
		{
			base._HandleHintAreaHold(hintArea);
			_ShowHint(hintArea);
		}
		
		protected override void _ShowHint(TouchAreaWidget hintArea)
		{
			base._ShowHint(hintArea);
			if (_IsSelfHero())
			{
				CommonHintForm hintForm = HintHelper.createHintForm(hintArea, _actionButton);
				hintForm.SetWidthLimit(500);
				hintForm.addText(TextManager.Singleton.GetText("HINT_STUDIO_BUY_RINGSTONES"), Graphics.HorzAlign.Center, Color.black, 12);
			}
		}
		
		bool _onGroupInfo(Logic.Event evt)
		{
			NetworkQueryEvent nevt = evt as NetworkQueryEvent;
			if (nevt.isSuccess)
			{
				_showWarcoinsWindow();
			}
			return true;
		}
		
		void _showWarcoinsWindow()
		{
			Logic.Group.ShortWarInfoData warInfoData = null;
			// Uses entry 0 of warHistory; an empty history leaves nothing to show.
			if (GameData.heroGroup.warHistory.Count > 0)
				warInfoData = GameData.heroGroup.warHistory[0];
			
			if (warInfoData != null)
			{
				WarInfoData d = GameData.getWarInfoData(warInfoData.id);
				if (d != null)
				{
					WarFinishForm.Show(d, null);
				}
				else
				{
					WarInfoRequestProtocolModel model = new WarInfoRequestProtocolModel()
						{
							warId = warInfoData.id
						};
					GameCore.NetworkClient.SendQuery("war.info", model, true, 10).addEventListener(_onWarInfoRequest);
				}
			}
		}
		
		bool _onWarInfoRequest(Logic.Event evt)
		{
			ClientMsg msg = evt.owner as ClientMsg;
			NetworkQueryEvent nevt = evt as NetworkQueryEvent;
			// The reply is used only for its id: the form opens when GameData then holds war info
			// for that id, and otherwise the press does nothing.
			if (nevt.isSuccess && msg != null && msg.hasNetworkData)
			{
				WarInfoResponseProtocolModel response = msg.GetModel<WarInfoResponseProtocolModel>();
				if (response != null)
				{
					WarInfoData d = GameData.getWarInfoData(response.id);
					if (d != null)
					{
						WarFinishForm.Show(d, null);
					}
				}
			}
			return true;
		}
		
		protected override void _UpdateText()
		{
			if (!Visible)
				return;
			
			bool active = GameData.notificationData.buyWarcoinsActive();
			if (active)
			{
				// warCoinsForSaleTime is scaled by 1000 to match serverTimeU; for example, 1000
				// against 999400 leaves 600 for the countdown text.
				double expirationTime = GameData.notificationData.warCoinsForSaleTime * 1000 - GameCore.LogicSession.serverTimeU;
				
				_valueLabel.Text = _createTimeTextForLeftPanel(expirationTime);
			}
			else
				_valueLabel.Text = string.Empty;
		}
	}
}
