/*
 * HUD bar showing the own hero's hard money, hidden when another hero is shown. Its button opens
 * the stamina shop, and a tap on the hint area shows the money hint.
 */
using UnityEngine;
using Common;
using Logic;

namespace Gui.Hud
{
	[TypeName("CashBar")]
	public sealed class CashBarWidget : FlyBarWidget
	{
		public CashBarWidget() : base()
		{}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			// The layout name varies with Hint, so each Hint value needs its own proto.
			ApplyProto("Hud/CashBar"+Hint+"Widget");
		}
		
		protected override void _HandleActionButtonPress(ButtonWidget actionButton)
		{
			base._HandleActionButtonPress(actionButton);
			Widget.Spawn<StaminaShopForm>();
		}
		
		protected override void _HandleHintAreaTap(TouchAreaWidget hintArea)
		{
			base._HandleHintAreaTap(hintArea);
			_ShowHint(hintArea);
		}
		
		protected override void _ShowHint(TouchAreaWidget hintArea)
		{
			base._ShowHint(hintArea);
			if (_IsSelfHero())
				HintHelper._moneyHintForm(hintArea, _actionButton);
		}
			
		protected override void _HandleStoredHeroDataUpdate()
		{
			base._HandleStoredHeroDataUpdate();
			
			if (_IsSelfHero())
			{
				StoredHeroData changes = GameData.storedHeroData.getChanges((int)StoredHeroDataId.HARD_M);
				// The change animation plays only for a nonzero change in money since the last
				// update.
				if (changes.money != 0)
				{
					_ShowChangeAnim(changes.money, 5);
				}
			}
		}
		
		public override void OnUpdateData()
		{
			base.OnUpdateData();
			
			if (_IsSelfHero())
			{
				Visible = true;
				
				_SetValueLabel(GameRender.FormatAsMoney(GameData.storedHeroData.money, getMaxVisualLength()));
			}
			else
			{
				Visible = false;
			}
		}
	}
}
