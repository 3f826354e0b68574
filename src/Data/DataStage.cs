using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// The stages in display order.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/DataStage")]
    public class DataStage : ScriptableObject
    {
        [Serializable]
        public class OrderData
        {
            public int StageNo;
            /// <summary>
            /// Name of the stage's scene.
            /// </summary>
            public string StageName;
        }

        public List<OrderData> Order = new List<OrderData>();
    }
}
