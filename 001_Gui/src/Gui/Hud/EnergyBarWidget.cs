using UnityEngine;
using Common;
using Logic;
#if UNITY_IPHONE
#pragma warning disable 168
#pragma warning disable 219
#endif

namespace Gui.Hud
{
	[TypeName("EnergyBar")]
	public sealed class EnergyBarWidget : FlyBarWithTimerWidget
	{
		public EnergyBarWidget() : base()
		{
		}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Hud/EnergyBar"+Hint+"Widget");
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
				HintHelper._energyHintForm(hintArea, _actionButton);
		}
		
		protected override void _HandleStoredHeroDataUpdate()
		{
			base._HandleStoredHeroDataUpdate();
			
			if (_IsSelfHero())
			{
				StoredHeroData changes = GameData.storedHeroData.getChanges((int)StoredHeroDataId.ENERGY);
				if (changes.energy != 0)
				{
					_ShowChangeAnim(changes.energy);
				}
			}
		}
		
		protected override void _UpdateText()
		{
			_useTimerColor = false;
			if (_IsSelfHero())
			{
				Visible = true;
				if (GameData.storedHeroData.energy > 0)
				{
					_SetValueLabel(GameData.storedHeroData.energy.ToString() + "/" + _heroData.max_enrg.ToString());
					
					_SetValueProgress((float)GameData.storedHeroData.energy / (float)_heroData.max_enrg);
				}
				else
				{
					double time = (GameData.notificationData.restoreEnergyTime + GameData.notificationData.restoreEnergyPeriod) * 1000 - GameCore.LogicSession.serverTimeU;
					_SetValueLabel(_createTimeTextForLeftPanel(time));
					
					_SetValueProgress(0f);
					
					_useTimerColor = true;
				}
			}
			else
			{
				Visible = false;
			}
			colorizeLabel();
		}
	}
}
