/*
 * Bound record for a request to join a group; level is bound under the explicit key l.
 */
namespace Logic.Group
{
    public class GroupJoinReqData : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int hid;

        [PropertyBinder]
        public string n;

        [PropertyBinder]
        public long tm;

        [PropertyBinder]
        public int st;

        [PropertyBinder]
        public string msg;

        [PropertyBinder("l")]
        public int level;

        public GroupJoinReqData()
        {
        }
    }
}
