/*
 * Shop entry with id, item proto id and cost; Proto looks the item up through GameData and gives
 * null when protoId is not positive.
 */
namespace Logic
{
    public class MusBoxShopData : AbstractData
    {
        [PropertyBinder]
        public int id;
        [PropertyBinder]
        public int protoId;
        [PropertyBinder]
        public int cost;

        public ItemProto Proto
        {
            get
            {
                if (this.protoId > 0)
                {
                    return GameData.getItemProto(this.protoId);
                }
                return null;
            }
        }
    }
}
