/*
 * Fixed app language: Language returns Japanese every time, whatever the device is set to.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.App.Manager;
namespace UnityGame.App
{
    public static class AppLanguage
    {
        public static SystemLanguage Language
        {
            get
            {
                return SystemLanguage.Japanese;
            }
        }
    }
}
