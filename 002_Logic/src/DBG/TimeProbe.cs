using UnityEngine;

namespace DBG
{
    /// <summary>
    /// TimeProbe класс для профилирования кода
    /// </summary>
    internal class TimeProbe : BasicProbe
    {
        /// <summary>
        /// Real seconds since startup, unaffected by timeScale or pauses.
        /// </summary>
        protected override double GetValue() { return Time.realtimeSinceStartup; }
    }
}
