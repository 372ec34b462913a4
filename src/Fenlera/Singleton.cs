using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// A component reached through a static Instance: the first active one of type T (or a subclass)
    /// found in the loaded scenes, found again once the cached one is destroyed.
    /// </summary>
    public class Singleton<T> : MonoBehaviourBase where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = (T)FindObjectOfType(typeof(T));
                }
                return s_instance;
            }
        }
    }
}
