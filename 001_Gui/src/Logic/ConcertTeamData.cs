/*
 * Binds three fields of a concert team entry from data and has no logic of its own.
 */
namespace Logic
{
    public class ConcertTeamData : AbstractData
    {
        [PropertyBinder]
        public int tid;

        [PropertyBinder]
        public int gsub;

        [PropertyBinder]
        public int[] team;
    }
}
