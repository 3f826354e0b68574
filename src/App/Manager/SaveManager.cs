/*
 * Defines the app's save data tree of settings, stage records and ad counters, and plugs it into
 * the base save system. _AppData gives the base the object to persist, LoadJson rebuilds that
 * object from JSON with LitJson, and CompletedLoad fills in defaults. Config and Game read through
 * _SaveData on every access, so they reflect the object most recently loaded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityGame.Core;
using UnityGame.Data;
using UniRx;

namespace UnityGame.App.Manager
{
    [DisallowMultipleComponent]
    public class SaveManager : SaveSystem
    {
        //==================================================
        //
        //  Set
        //
        //==================================================

        protected override string AesIV { get { return "AES_IV_PLACEHOLD"; } }
        protected override string AesKey { get { return "AES_KEYPLACEHOLD"; } }

        //==================================================
        //
        //  Structure
        //
        //==================================================

        [Serializable]
        public class ConfigData
        {
            public bool IsSe = true;
            public bool IsBgm = true;
            public bool IsReview = false;
            public int ReviewCount = 0;
            public bool IsFirstBoot = false;
            public bool IsTutorial = false;
        }

        [Serializable]
        public class GameData
        {
            public string Guid = "";
            public List<StageData> Stages = new List<StageData>();

            public AdData Ad {get; set;} = new AdData();
        }

        [Serializable]
        public class StageData
        {
            /// <summary>
            /// GetStageData finds a record by this number, not by its position in the list.
            /// </summary>
            public int StageNo = 0;
            public bool IsRelease = false;
            public bool IsClear = false;
            public bool IsEnter = false;
            public int Star = 0;
        }

        [Serializable]
        public class AdData
        {
            public int PopupCount = 0;
            public int InterstitialCount = 0;
        }

        [Serializable]
        public class SaveData : SaveDataBase
        {
            public ConfigData Config = new ConfigData();
            public GameData Game = new GameData();
        }

        //==================================================
        //
        //  Property
        //
        //==================================================

        private SaveData _SaveData = new SaveData();

        protected override SaveDataBase _AppData { get { return _SaveData; } }

        public ConfigData Config { get { return _SaveData.Config; } }
        public GameData Game { get { return _SaveData.Game; } }

        //==================================================
        //
        //  Function
        //
        //==================================================

        public static SaveManager Instance { get { return (SaveManager)Core.Singleton<SaveSystem>.Instance; } }

        protected override void LoadJson(string json)
        {
            // Replaces the whole object rather than merging into it, so a Config or Game reference
            // held from before is detached from what gets saved afterward.
            _SaveData = JsonMapper.ToObject<SaveData>(json);
        }

        protected override void CompletedLoad()
        {
            // 初期フォルト
            if ( string.IsNullOrEmpty (Game.Guid) )
            {
                // Gives the install a new random identifier only when none was loaded, so an
                // existing Guid is kept across loads.
                Game.Guid = Guid.NewGuid().ToString();
            }

            // データがなかったら
            if ( Game.Stages.Count == 0 )
            {
                // With no stage records, GetStageData(1) creates the stage 1 entry and marks it
                // released, so a new save starts with the first stage open.
                GetStageData(1).IsRelease = true;
            }
        }

        protected override void CompletedSave()
        {
        }

        public StageData GetStageData(int no)
        {
            // ステージがなかったら生成
            StageData stage = Game.Stages.FirstOrDefault (x => x.StageNo == no);
            // FirstOrDefault returns null when no record has this number. The new record is
            // appended, so later calls with the same number return that same object. Example: on
            // an empty list, GetStageData(3) adds a record with StageNo 3, and a second call
            // returns it.
            if( stage == null )
            {
                stage = new StageData {StageNo = no};
                Game.Stages.Add ( stage );
            }

            return stage;
        }
    }
}
