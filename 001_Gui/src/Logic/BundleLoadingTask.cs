/*
 * Adds nothing to LogicTask except a static executing flag shared by every instance, so while one
 * runs the others fail canHandle.
 */
using System.Xml.Serialization;

namespace Logic
{
    class BundleLoadingTask : LogicTask
    {
        public BundleLoadingTask()
        {
        }

        static bool _TypeTaskExecuting { get; set; }

        public override bool isTypeTaskExecuting
        {
            get { return _TypeTaskExecuting; }
            set { _TypeTaskExecuting = value; }
        }
    }
}
