/*
 * Keeps one persistent object that starts the IronSource SDK for rewarded video, interstitial and
 * banner units with DefineSdk's app key, and forwards application pause changes to the SDK.
 */
using UnityEngine;
using UnityGame.App;
using UnityGame.Utility;
namespace UnityGame.Ad.IS
{
    public class AdIronSource : MonoBehaviour
    {
        private static AdIronSource _Instance;
        private void Awake()
        {
            // A later copy, such as one from reloading the scene that holds it, destroys itself
            // and returns before init, so only the first instance initialises the SDK.
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            IronSource.Agent.init
            (
                DefineSdk.AdIronSource, 
                IronSourceAdUnits.REWARDED_VIDEO, 
                IronSourceAdUnits.INTERSTITIAL, 
                IronSourceAdUnits.BANNER
            );
        }

        private void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);
        }
    }
}
