/*
 * Shows one item as a club bonus: an icon, a message and a touch area. init stores the item and
 * fills the icon and text. Tapping the area opens an item hint at the touch point, using hint
 * options fixed once at construction.
 */
using Common;
using System;
using Logic;

namespace Gui {

    [TypeName("group_club_bonus")]
    public sealed class GroupClubBonusWidget : Widget {
        [BindWidget("label_info")]
        private TextWidget _lblInfo;
        [BindWidget("image_icon")]
        private ImageWidget _imageIcon;
        [BindWidget("bonus_hint_area")]
        private TouchAreaWidget _hintArea;

        private ItemProto _itemProto;

        /// <summary>
        /// One parameter set shared by every hint this widget opens; _OnConstructed fills it with
        /// shop off and price hidden.
        /// </summary>
        private HintParams _hintParams = new HintParams();

        public GroupClubBonusWidget() {

        }

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("GroupClubBonusWidget");
        }

        protected override void _OnConstructed() {
            base._OnConstructed();

            _hintArea.tapped += _OnTouchArea;

            _hintParams.SetParam("shop", false);
            _hintParams.SetParam("noPrice", true);
        }

        private void _OnTouchArea(TouchAreaWidget w) {
            // Tapping before init, or after init got a null proto, does nothing because no item is
            // stored.
            if (_itemProto != null) {
                ItemHintForm.Show(_itemProto, null, _hintParams).SetHintedPos(w.LastTouchPos);
            }
        }

        public void init(ItemProto proto, String message) {
            // A null proto returns early and leaves any earlier item, icon and text in place.
            if (proto == null) {
                return;
            }

            _itemProto 			   = proto;
            _imageIcon.ImageId 	   = GameRender.GetItemIconTag(proto.resId);
            _lblInfo.Text          = message;
        }
    }
}
