using System;
using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// Game tuning.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/DataGame")]
    public class DataGame : ScriptableObject
    {
        [Serializable]
        public class KnifeData
        {
            /// <summary>
            /// Largest aim angle from straight up, in degrees, on either side.
            /// </summary>
            public float LimitAngle;
            /// <summary>
            /// Drags shorter than this (world units) do not throw.
            /// </summary>
            public float IgnoreRadius;
            /// <summary>
            /// Drag length beyond IgnoreRadius that gives MaxPower.
            /// </summary>
            public float MaxDistance;
            public float MinPower;
            public float MaxPower;
        }

        public KnifeData Knife = new KnifeData();
    }
}
