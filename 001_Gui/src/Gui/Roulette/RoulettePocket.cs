/*
 * Tappable pocket that shows one roulette prize as an icon with a count in the bottom-right
 * corner. When the prize is an item, a tap opens an item hint. DisplayPrize sets the image, the
 * count and the remembered item, and _HandleTap reads that item together with the hint parameters
 * prepared at construction.
 */
using UnityEngine;
using Logic;
using RewardEffectDesc = Logic.GameRender.RewardEffectDesc;

namespace Gui.Roulette
{
    [TypeName]
    public sealed class RoulettePocket : TouchAreaWidget
    {

        public RoulettePocket() { }
        public void DisplayPrize(RewardEffectDesc Reward)
        {
            // Prize can be NULL, in this case pocket will display nothing
            ItemProto Item = null;
            string Image = null;
            string Count = null;
            if (Reward != null)
            {
                // Items show the icon from their item icon tag with no count and are kept for the
                // hint. Other rewards show their image as given, along with their count.
                if (Reward.isItem)
                {
                    Item = Reward.item;
                    Image = GameRender.GetItemIconTag(Reward.image);
                }
                else
                {
                    Image = Reward.image;
                    Count = Reward.count.ToString();
                }
            }
            RewardItem = Item;
            ItemImage.ImageId = Image;
            CountLabel.Text = Count;
        }
        
        protected override void _Construct()
        {
            base._Construct();
            // The hint is configured to show no price.
            HintParams = new HintParams();
            HintParams.SetParam("noPrice", true);
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // Both children fill the pocket, so the count is drawn over the icon in the
            // bottom-right corner: white with a black border and no wrapping.
            ItemImage = SpawnChild<ImageWidget>();
            ItemImage.AutoSize = WidgetAutoSize.Fill;
            CountLabel = SpawnChild<TextWidget>();
            CountLabel.AutoSize = WidgetAutoSize.Fill;
            CountLabel.TextHorzAlign = Graphics.HorzAlign.Right;
            CountLabel.TextVertAlign = Graphics.VertAlign.Bottom;
            CountLabel.FontId = "tahoma_bold_12_border_smooth";
            CountLabel.TextColor = new Color32(255, 255, 255, 255);
            CountLabel.TextBorderColor = new Color32(0, 0, 0, 255);
            CountLabel.WordWrap = false;
        }
        
        protected override void _HandleTap()
        {
            base._HandleTap();
            // Non-item and empty pockets do nothing on tap beyond the base handling. The hint is
            // placed at the pocket's screen position.
            if (RewardItem != null)
            {
                ItemHintForm hint = ItemHintForm.Show(RewardItem, null, HintParams);
                hint.SetHintedPos(ScreenPos);
            }
        }
        
        private ImageWidget ItemImage;
        private TextWidget CountLabel;
        private ItemProto RewardItem;
        private HintParams HintParams;
    }
}
