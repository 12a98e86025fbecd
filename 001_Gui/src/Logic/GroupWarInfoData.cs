/*
 * Stores one group's entry in a war: id, rank, coins and coinsMax bind under their own names and
 * name binds from the key n, while emblem has no binder attribute and is filled in _parseElement.
 */
namespace Logic
{
    using Group;
    using Logic.ProtocolModels;

    public class GroupWarInfoData : AbstractData
    {
        [PropertyBinder]
        public int id;
        [PropertyBinder("n")]
        public string name;
        public GroupEmblemData emblem;
        [PropertyBinder]
        public int rank;
        [PropertyBinder]
        public int coins;
        [PropertyBinder]
        public int coinsMax;

        public GroupWarInfoData() : base()
        {
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if ((fieldName == "em") && (fieldValue is GroupEmblemProtocolModel))
            {
                // Passes the current id, so the emblem depends on id being parsed before the em
                // element; any other field, or an em value of another type, goes to the base
                // parser.
                this.emblem = GameData.parseEmblem(this.id, fieldValue as GroupEmblemProtocolModel);
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }
    }
}
