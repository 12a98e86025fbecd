/*
 * Button built from the ItemImageButton prototype that shows an item's image. The item can be set
 * by short name, resolved through GameData, or by prototype. A null prototype sets the image id to
 * empty.
 */
using Logic;

namespace Gui
{
    [TypeName("ItemImageButton")]
    public class ItemImageButton:CommonButton
    {
		private const string TYPENAME = "ItemImageButton";

        [BindWidget("item")]
        private ImageWidget _item;

        public ItemImageButton()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto(TYPENAME);
        }

        public void setItem(string shortName)
        {
            // A null or empty name leaves the current image as it is.
            if (string.IsNullOrEmpty(shortName))
            {
                return;
            }
            setItem(GameData.getItemProtoByName(shortName));
        }

        public void setItem(ItemProto proto)
        {
            _item.ImageId = (proto == null) ? string.Empty : proto.getItemImageId();
        }
    }
}
