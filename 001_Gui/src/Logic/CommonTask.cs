/*
 * Abstract base whose canHandle returns the LogicTask result unchanged.
 */
namespace Logic
{
    public abstract class CommonTask : LogicTask
    {

        protected CommonTask()
        {
        }

        public override bool canHandle()
        {
            if (!base.canHandle())
                return false;

            return true;
        }
    }
}
