/*
 * Map button, registered under the type name PromoEventButton, whose visibility follows the
 * presents promo event named by its eventType attribute. Visibility is checked at construction and
 * again on each PROMO_EVENTS data change that carries the promo event list. Pressing it opens the
 * form chosen for that event id. The id totalizator only shows a wait message, and unlisted ids do
 * nothing.
 */
using System.Collections.Generic;
using Logic;

namespace Gui.Events
{
    [TypeName("PromoEventButton")]
    public class PromoEventMapButton : ButtonWidget
    {
        [BindAttribute("eventType")]
        private string _eventType;

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            GameData.addDataChangeListener(DataEvent.SubType.PROMO_EVENTS, _OnPromoChanged);

            Visible = GameData.isPresentsPromoEventActive(_eventType);
        }

        private bool _OnPromoChanged(DataEvent evt)
        {
            // Only changes whose data is the shared promo event list re-check visibility.
            if (evt.Data is SharedValue<List<PromoEventData>>)
            {
                Visible = GameData.isPresentsPromoEventActive(_eventType);
            }
            return false;
        }

        protected override void _OnDestroyed()
        {
            GameData.removeDataChangeListener(_OnPromoChanged);

            base._OnDestroyed();
        }

        public override void OnPress()
        {
            base.OnPress();

            // bankers_1 and winter_sale_01 share WinterEventForm. Ids are matched exactly,
            // including case.
            switch (_eventType)
            {
                case "bankers_1":
                case "winter_sale_01":
                    Spawn<Gui.Events.WinterEventForm>();
                    break;
                case "winter_sale_02":
                    Spawn<Gui.Events.Winter2EventForm>();
                    break;
                case "spring_1":
                    Spawn<Gui.Events.SummerEventForm>();
                    break;
                case "Invasion_mutants1":
                    Spawn<Gui.Events.MutantInvasionForm>();
                    break;
                case "zombimusic":
                    Spawn<Gui.Events.ZombieMusicForm>();
                    break;
                case "nightmare2":
                    Spawn<Gui.Events.NightmareForm>();
                    break;
                case "patrik_day":
                    Spawn<Gui.Events.PatrikDayForm>();
                    break;
                case "totalizator":
                    MessageForm.Wait("TOTALIZATOR_UNAVAILABLE_NOW");
                    break;
                case "MayEaster_1":
                    Spawn<Gui.Events.MayEasterForm>();
                    break;
                default:
                    break;
            }
        }
    }
}
