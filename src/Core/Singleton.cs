using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// Gives the live instance of T. Nothing registers itself: the instance is looked up when first
    /// asked for and looked up again once the cached one is destroyed (e.g. a reloaded stage).
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        //==================================================
        //
        //  Property
        //
        //==================================================

        private static T _Instance;

        /// <summary>
        /// Null when no active T exists.
        /// </summary>
        public static T Instance
        {
            get
            {
                // The engine's == treats a destroyed object as null.
                if (_Instance == null)
                {
                    _Instance = FindObjectOfType<T>();
                }
                return _Instance;
            }
        }
    }
}
