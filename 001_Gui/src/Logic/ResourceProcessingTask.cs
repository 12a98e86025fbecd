/*
 * Base for loading tasks: handleTask marks the task running and returns whatever doWork returns,
 * and processorCount caches the core count used to size worker pools.
 */
using System;
using System.Threading;
using System.Xml.Serialization;

namespace Logic
{
    public class ResourceProcessingTask : LogicTask
    {
        /// <summary>
        /// Static in this base class, so every subclass shares it: while one resource task runs,
        /// canHandle of any other returns false.
        /// </summary>
        static int _TypeTaskExecuting = 0;

        public ResourceProcessingTask(String dependsOn)
        {
        }

        public override bool isTypeTaskExecuting
        {
            get
            {
                return Thread.VolatileRead(ref _TypeTaskExecuting) != 0;
            }
            set
            {
                Thread.VolatileWrite(ref _TypeTaskExecuting, value ? 1 : 0);
            }
        }

        public override bool canHandle()
        {
            return base.canHandle() && isReadyToStart();
        }

        bool isReadyToStart()
        {
            return true;
        }

        public override bool handleTask()
        {
            if (base.handleTask())
                return true;

            return doWork();
        }

        static int _processorsCount = -1;

        public virtual bool doWork()
        {
            return true;
        }

        public int processorCount()
        {
            if (_processorsCount == -1)
            {
                // Read once and cached in a static for all later calls.
                _processorsCount = Environment.ProcessorCount;
                Log.i("Processors count " + _processorsCount);
            }
            return _processorsCount;
        }
    }
}
