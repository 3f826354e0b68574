/*
 * Sets this object's Image sprite once, in Awake, from the app language. There is one serialized
 * sprite per supported language.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// 言語に依存した画像を設定する.
    /// </summary>
    public class ImageSetter : MonoBehaviour
    {
        #region SerialzieField

        [SerializeField] Sprite _Sprite_ja;
        [SerializeField] Sprite _Sprite_en;
        [SerializeField] Sprite _Sprite_cn;
        [SerializeField] Sprite _Sprite_tw;

        #endregion

        #region MonoBehaviour

        // Awake
        void Awake()
        {
            // The choice is made only in Awake, so the sprite is in place before any Start runs. A
            // later language change does not update it.
            switch (AppLanguage.Language)
            {
                case SystemLanguage.Japanese:
                    gameObject.GetImage().sprite = _Sprite_ja;
                    break;
                // Generic Chinese and Simplified Chinese share the cn sprite, while Traditional
                // Chinese gets its own.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    gameObject.GetImage().sprite = _Sprite_cn;
                    break;
                case SystemLanguage.ChineseTraditional:
                    gameObject.GetImage().sprite = _Sprite_tw;
                    break;
                // Every other language, English included, falls back to the en sprite.
                default:
                    gameObject.GetImage().sprite = _Sprite_en;
                    break;
            }
        }
        #endregion
    }
}
