using System.Xml;

namespace Animations
{
    public abstract class ICommand
    {
        protected ICommand()
        {
        }

        #region Variables
        /// <summary>
        /// Shared static counter gives each command a distinct, increasing ID; increments are not
        /// synchronized across threads.
        /// </summary>
        private static int mInstanceCounter = 0;

        private int mInstanceId = mInstanceCounter++;

        /// <summary>
        /// Instance ID of command.
        /// </summary>
        public int InstanceId
        {
            get { return mInstanceId; }
        }
        #endregion

        /// <summary>
        /// Apply Command to Symbol ViewClass.
        /// </summary>
        /// <param name="symbol">
        /// Symbol to change.
        /// </param>
        public abstract void ApplyTo(Symbol symbol);

        /// <summary>
        /// Serialize this command to XML.
        /// </summary>
        /// <param name="xml"></param>
        public abstract void SerializeTo(XmlWriter xml);
    }
}
