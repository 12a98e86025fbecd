using UnityEngine;

namespace DBG
{
    /// <summary>
    /// Временный хак для отладки
    /// </summary>
    public class MonoBehaviourEx : MonoBehaviour
    {
        /// <summary>
        /// An empty finalizer still makes each instance go through finalization by the collector.
        /// </summary>
        ~MonoBehaviourEx()
        {
        }
    }
} // namespace
