/*
 * Typed wrapper over the base sound system: it turns Se and Bgm enum values into the integer ids
 * the base methods take, and on Awake applies the saved SE and BGM on/off settings.
 */
using System;
using UnityEngine;
using UnityGame.Core;
using UnityGame.Data;
using UniRx;
using Ext = UnityGame.Core.GameObjectExtension;

namespace UnityGame.App.Manager
{
    //==================================================
    //
    //  SoundManager
    //
    //==================================================

    [DisallowMultipleComponent]
    public partial class SoundManager : SoundSystem
    {
        //==================================================
        //
        //  Enum
        //
        //==================================================

        public enum Se
        {
            /// <summary>
            /// These values are cast to int for the base calls, so Decide is id 0 and Cancel is id
            /// 1, and reordering the members changes the ids.
            /// </summary>
            Decide,
            Cancel,
        }

        //==================================================
        //
        //  Property
        //
        //==================================================

        public static SoundManager Instance { get { return (SoundManager)Core.Singleton<SoundSystem>.Instance; } }

        //==================================================
        //
        //  Function
        //
        //==================================================

        protected override void Awake()
        {
            // Base setup runs first. The settings below are read from SaveManager.Instance, so
            // that instance must exist by the time this Awake runs.
            base.Awake();

            // セーブデータから設定
            SetSoundSetting( SaveManager.Instance.Config.IsSe, SaveManager.Instance.Config.IsBgm );                
        }

        protected override void UpdateBgm()
        {
            base.UpdateBgm();
        }

        protected override void UpdateSe()
        {
            base.UpdateSe();
        }

        public void PlayBgm(Bgm id, float time = 1f)
        {
            base.PlayBgm((int) id ,time);
        }

        public void StopBgm(Bgm id, float time = 1f)
        {
            base.StopBgm((int) id ,time);
        }

        public int PlaySe(Se id)
        {
            // The returned index identifies this playback; StopSe and IsPlayingSe take it together
            // with the same id.
            return base.PlaySe( (int)id);
        }

        public void StopSe(Se id, int index)
        {
            base.StopSe((int)id, index);
        }

        public bool IsPlayingSe(Se id, int index)
        {
            return base.IsPlayingSe((int)id, index);
        }
    }
    
}
