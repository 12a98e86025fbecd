using UnityEngine;

namespace Common
{
    /// <summary>
    /// Object that lives through the whole game and runs the coroutines of the platform code.
    /// </summary>
    public class TabletCallback : MonoBehaviour
    {
        private static TabletCallback _instance;

        public static TabletCallback instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(TabletCallback).Name);
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<TabletCallback>();
                }
                return _instance;
            }
        }
    }
}
