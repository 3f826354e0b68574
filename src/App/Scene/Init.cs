using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGame.Core;
using UnityGame.App.Manager;
using IgaworksUnityAOS;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// 初期化
    /// </summary>
    public class Init : MonoBehaviour
    {
        #region MonoBehaviour

        void Awake()
        {
            Debug.unityLogger.logEnabled = false;

#if !UNITY_EDITOR
            //マルチタップを無効
            Input.multiTouchEnabled = false;
#endif
        }

        // Start is called before the first frame update
        void Start()
        {
            SetupSdk();
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }

        #endregion

        #region Private

        /// <summary>
        /// SDKの初期化
        /// </summary>
        void SetupSdk()
        {
            IgaworksUnityPluginAOS.InitPlugin();
            IgaworksUnityPluginAOS.Common.startApplication();
            IgaworksUnityPluginAOS.Common.startSession();

            Tenjin.getInstance(DefineSdk.TenjinApiKey).Connect();
        }

        #endregion 
    }
}
