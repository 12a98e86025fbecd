/*
 * Binds one concert nomination: its id and name, reward amounts money, stars, fame and exp, the
 * values itm and il, and a team list of nomination battle protocol models.
 */
namespace Logic
{
    using System.Collections.Generic;
    using Logic.ProtocolModels;

    public class ConcertNominationData : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public string name;

        [PropertyBinder]
        public int money;

        [PropertyBinder]
        public int stars;

        [PropertyBinder]
        public int fame;

        [PropertyBinder]
        public int exp;

        [PropertyBinder]
        public int itm;

        [PropertyBinder]
        public int il;

        [PropertyBinder]
        public List<ConcertNominationBattleProtocolModel> team;

        public ConcertNominationData()
        {
        }
    }
}
