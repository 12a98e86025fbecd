/*
 * Shows an event icon, normal or grayed, and on tap opens a hint with the event's description.
 * When they are positive, the hint also shows the stake and the reward, each followed by a small
 * currency icon. The init overloads store the event id, stake, reward and currency and set the
 * image. The tap handler, hooked up in _OnConstructed, reads those stored fields later, so init
 * must run before a tap can show meaningful text.
 */
using Common;
using Logic;
using UnityEngine;


namespace Gui
{
    [TypeName("totalizator_event_icon")]
    public class TotalizatorEventIconWidget : Widget
    {
        [BindWidget("touch_area")] private TouchAreaWidget _touchArea;
        // иконка со spriteframe
        [BindWidget("event_image")] private GeometrySnapshot _eventImage;
       
        private int _eventId;
        private int _stake;
        private int _reward;
        private GameRender.CurrencyType _currencyType;

        public TotalizatorEventIconWidget()
        {
            _wantTouches = true;
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_touchArea != null)
            {
                // Subscribes only when the touch_area child was bound; without it the hint never
                // opens.
                _touchArea.tapped += _OnTap;
            }
        }

        private void _OnTap(TouchAreaWidget w)
        {
            // Each tap spawns a new hint form placed at this widget's screen position.
            var formTooltip = Spawn<CommonHintForm>();
            
            formTooltip.SetWidthLimit(600);

            var hint = TextManager.Singleton.ParseAndFormat(TotalizatorStakeEventWidget.getEventTagDesc(_eventId));

            // Each section is preceded by two line breaks. A stake or reward of zero or less is
            // left out, so an icon set up with the short init shows only the description.
            if (_stake > 0)
            {
                hint += "<br>";

                hint += "<br>";

                hint += TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_YOUR_BET") + " ";

                hint += _stake.ToString() + GameRender.GetCurrencyIcon(_currencyType, GameRender.IconSize.SMALL);
            }
            if (_reward > 0)
            {
                hint += "<br>";

                hint += "<br>";

                hint += TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_REWARD") + " ";

                hint += _reward.ToString() + GameRender.GetCurrencyIcon(_currencyType, GameRender.IconSize.SMALL);
            }

            formTooltip.addText(hint, Graphics.HorzAlign.LEFT, Color.black, 12, false);


            formTooltip.SetHintedPos(ScreenPos);
        }
       
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
			ApplyProto("TotalizatorEventIconWidget");
        }

        public void init(int eventId, bool gray)
        {
            // Short form that uses zero stake, zero reward and MONEY, which leaves only the
            // description in the tap hint.
            init(eventId, 0, 0, GameRender.CurrencyType.MONEY, gray);
        }

        public void init(int eventId, int stake, int reward, GameRender.CurrencyType currencyType, bool gray)
        {
            _eventId = eventId;
            _stake = stake;
            _reward = reward;
            _currencyType = currencyType;
             // The gray flag picks between the gray and the normal icon path for the same event
             // id.
             _eventImage.SetTextureRect(gray ? ResourceManager.Singleton.GetImage(TotalizatorStakeEventWidget.getEventGrayIconPath(_eventId)) : ResourceManager.Singleton.GetImage(TotalizatorStakeEventWidget.getEventIconPath(_eventId)));
        }
    }
}
