/*
 * Shows an interstitial ad every so many game overs. Start subscribes to the game controller's
 * status stream, and each GameOver raises a counter kept in the save data.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// インタースティシャル広告制御
    /// </summary>
    public class AdInterstitial : MonoBehaviour
    {
        /// <summary>
        /// System.csv
        /// </summary>
        [SerializeField]
        DataSystem _DataSystem = null;

        //=========================================
        // functions of MonoBehaviour
        //=========================================

        // Start is called before the first frame update
        void Start()
        {
			Singleton<GameController>.Instance.OnStatusObservable()
				.Where(x => x == GameStatus.GameOver)
				.Subscribe(_ =>
				{

                    var saveData = SaveManager.Instance;

                    saveData.Game.Ad.InterstitialCount++;

					// The counter can only trigger an ad once PopupCount is nonzero, and until
					// then it keeps rising. With AdInterstitialInterval 3, the third game over
					// after a reset shows the ad.
					if (saveData.Game.Ad.PopupCount != 0)
					{
						if (saveData.Game.Ad.InterstitialCount >= _DataSystem.AdInterstitialInterval)
						{
							// The counter is reset and saved before the ad is shown. Save is
							// called here only on the path that shows the ad.
							saveData.Game.Ad.InterstitialCount = 0;
							saveData.Save();

							Ad.AdInterstitial.Show();
							return;
						}
					}
				});
        }
    }
}
