using UnityEngine;
using UniRx;
using UnityGame.Core;
using UnityGame.App.Manager;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// シーン切り替え
    /// </summary>
    public class Changer : MonoBehaviour
    {
		/// <summary>
		/// 現在のシーンを破棄して切り替えるかどうか
		/// </summary>
		[SerializeField]
		bool _IsSingle = false;
        
        /// <summary>
        /// シーン名
        /// </summary>
        [SerializeField]
        string _Name = "";

        //=========================================
        // functions of MonoBehaviour
        //=========================================
        // Start is called before the first frame update
        void Start()
        {
            // Clicks within 0.1 seconds of an accepted one are dropped, so a double tap cannot
            // start two scene changes.
            this.gameObject.GetButton()?.OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
                .Do(_ =>
                {
                    // Do runs before Subscribe, so the decide sound plays before the change
                    // begins; the null check lets the button work when no sound manager exists.
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                })
                .Subscribe(_ =>
                {
                    Singleton<SceneManager>.Instance.Change(_Name, _IsSingle);
                });
        }
    }
}
