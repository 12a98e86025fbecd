/*
 * A battle location record bound by name; its id becomes a localization tag key such as
 * "TBL_BATTLE_PLACE_000003_NAME" for id 3, and an empty string for ids of 0 or below.
 */
namespace Logic
{
    public class BattlePlace : AbstractData
    {
        [PropertyBinder] public int    id;
        [PropertyBinder] public string resId;

        public BattlePlace()
        {   }
        
        public override int getId() { return id; }
        
        public static string getBattlePlaceTagName(int id)
        {
            return (id > 0) ? string.Format("TBL_BATTLE_PLACE_{0:D6}_NAME", id) : string.Empty;
        }

        public string name
        {
            get { return getBattlePlaceTagName(id); }
        }
    }
}
