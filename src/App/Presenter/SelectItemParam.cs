using UnityEngine;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// ステージ選択用のデータ
    /// </summary>
    public class SelectItemParam
    {
        /// <summary>
        /// ステージデータ
        /// </summary>
        public DataStage.OrderData Order { get; set; }

        /// <summary>
        /// (生成された順)
        /// </summary>
        public int StageIndex { get; set; }

        /// <summary>
        /// 中央座標
        /// </summary>
        public Vector2 Center { get; set; }

        /// <summary>
        /// 左上座標
        /// </summary>
        public Vector2 LeftTop { get; set; }

        /// <summary>
        /// 右下座標
        /// </summary>
        public Vector2 RightBottom { get; set; }

        /// <summary>
        /// 対象のUiオブジェクト
        /// </summary>
        public SelectItem SelectItem { get; set; }
    }
}
