using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// System settings.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/DataSystem")]
    public class DataSystem : ScriptableObject
    {
        /// <summary>
        /// Game overs counted before an interstitial is shown.
        /// </summary>
        public int AdInterstitialInterval;
    }
}
