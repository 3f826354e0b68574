using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// Shows popups by prefab name. Each popup is instantiated under this object on its first
    /// Show and reused after.
    /// </summary>
    public abstract class PopupSystem : Singleton<PopupSystem>
    {
        #region Editor

        [SerializeField]
        private List<UIBase> _Prefabs = new List<UIBase>();

        #endregion

        private Dictionary<string, UIBase> _Instances = new Dictionary<string, UIBase>();

        #region Public

        /// <summary>
        /// Does nothing when no prefab has that name.
        /// </summary>
        public void Show(string name, PopupParam param)
        {
            UIBase popup;
            if (!_Instances.TryGetValue(name, out popup) || popup == null)
            {
                var prefab = _Prefabs.Find(x => x != null && x.gameObject.name == name);
                if (prefab == null)
                {
                    return;
                }

                popup = Instantiate(prefab, transform);
                _Instances[name] = popup;
            }

            popup.Open(param);
        }

        #endregion
    }
}
