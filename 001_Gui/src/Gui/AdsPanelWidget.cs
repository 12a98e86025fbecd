/*
 * A panel that shows the hero's promo currencies and warpoints as a row of AdsLabelWidget
 * children. On each data update it finds the enclosing HeroForm and hides itself when that form
 * shows another hero; otherwise it rebuilds the stack. On each view update it takes its width from
 * the stack. The static SetupHeroAdsCurrencies does the rebuilding and works on any stack it is
 * given.
 */
namespace Gui
{
    using UnityEngine;
    using Logic;

    [TypeName("studio_ads_panel")]
    public class AdsPanelWidget : AnchorWidget
    {
        [BindWidget("ads")]
        private StackWidget _adsStack;

        public AdsPanelWidget()
        {
        }
        
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            
            ApplyProto("Studio/AdsCurrenciesPanel");
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
			
			HeroForm heroForm = FindAncestorByType<HeroForm>();
			if (heroForm == null)
				return;

			HeroData heroData = heroForm.GetHeroData();
			// Until the hero data is inited, nothing is rebuilt, and the panel keeps its previous
			// visibility and children.
			if(heroData==null || !heroData.isInited())
				return;

			Visible = !heroForm.IsOther;
			
			if (Visible)
				_SetupAds(heroData);
		}

		public override void OnUpdateView()
        {
            base.OnUpdateView();

            // The stack updates its view first, so the width read below includes the children
            // spawned in OnUpdateData.
            _adsStack.UpdateView();
			
			Width = _adsStack.Width;
		}

        public static void SetupHeroAdsCurrencies(StackWidget stack, HeroData heroData)
        {
            SetupHeroAdsCurrencies(stack, heroData, true);
        }

        public static void SetupHeroAdsCurrencies(StackWidget stack, HeroData heroData, bool showWarcoins)
        {
            if (stack == null || heroData == null)
                return;
            
            // Existing children are destroyed first, so repeated calls do not duplicate labels.
            stack.DestroyChilds();

            bool hasAds1 = false;
            bool hasAds2 = false;
            bool hasAds3 = false;
            // A currency is shown if any promo event in the list enables it. With an empty list,
            // only warpoints can appear.
            foreach (PromoEventData promoEvent in GameData.PromoEventList.Value)
            {
                hasAds1 |= promoEvent.ads1;
                hasAds2 |= promoEvent.ads2;
                hasAds3 |= promoEvent.ads3;
            }
            
            if (hasAds1)
                stack.SpawnChild<AdsLabelWidget>().setLabel(heroData.ads1, GameRender.CurrencyType.ADS1);
            if (hasAds2)
                stack.SpawnChild<AdsLabelWidget>().setLabel(heroData.ads2, GameRender.CurrencyType.ADS2);
            if (hasAds3)
                stack.SpawnChild<AdsLabelWidget>().setLabel(heroData.ads3, GameRender.CurrencyType.ADS3);

            // Warpoints, when shown, always come after the promo currencies in the stack.
            if (showWarcoins)
            {
                stack.SpawnChild<AdsLabelWidget>().setLabel(heroData.wcoins, GameRender.CurrencyType.WARPOINT);
            }
        }

        private void _SetupAds(HeroData heroData)
        {
            SetupHeroAdsCurrencies(_adsStack, heroData);
        }
    }
}
