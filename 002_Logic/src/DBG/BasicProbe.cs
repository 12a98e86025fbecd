/*
 * Measures how a value supplied by a subclass changes between named checkpoints. Begin resets
 * everything and records the starting reading, each Probe stores the change since the previous
 * reading under its name, and ToString reports the total since Begin followed by each named
 * change.
 */
using System.Collections.Generic;
using System.Text;

namespace DBG
{
    internal abstract class BasicProbe
    {
        private Dictionary<string, double> data = new Dictionary<string, double>();
        #region IMPLEMENTATION
        double curValue = 0;
        double startValue = 0;
        #endregion

        protected abstract double GetValue();
        public void Clear()
        {
            data.Clear();
            curValue = 0;
            startValue = 0;
        }
        public virtual void Begin() {
            Clear();
            curValue = GetValue();
            startValue = curValue;
        }
        public void Probe(string name) { 
            double now = GetValue();
            // Reusing a name overwrites its earlier delta instead of adding to it.
            data[name] = now - curValue; 
            curValue = now; 
        }
        public override string ToString() {
            StringBuilder report = new StringBuilder();
            report.AppendLine("<TOTAL>: " + (curValue - startValue));
            foreach (KeyValuePair<string, double> kvp in data)
            {
                report.AppendLine(kvp.Key + ": " + kvp.Value);
            }
            return report.ToString();
        }
    }
}
