/*
 * Extends HeroBase with bound masterId and protoId fields and a bound max whose field initializer
 * sets it to 4.
 */
namespace Logic
{
    public class TrainProgramData : HeroBase
    {
        [PropertyBinder]
        public int masterId;
        [PropertyBinder]
        public int protoId;
        [PropertyBinder]
        public int max = 4;

        public TrainProgramData()
            : base()
        {
        }
    }
}
