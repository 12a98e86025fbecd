/*
 * Dungeon data with an energy cost constant of 2 and one bound integer field, rf.
 */
namespace Logic
{
    public class AtomicGameData : DungeonBase
    {
        public const int  ENERGY_COST = 2;

        [PropertyBinder] 	public	int		rf;

        public AtomicGameData()
        { }
    }
}
