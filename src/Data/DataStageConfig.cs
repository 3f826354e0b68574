using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// One stage's settings, loaded as "Stage{n}".
    /// </summary>
    [CreateAssetMenu(menuName = "Data/DataStageConfig")]
    public class DataStageConfig : ScriptableObject
    {
        public int KnifeNum;
        /// <summary>
        /// Knives used: up to StarNum[0] gives 3 stars, up to StarNum[1] gives 2, more gives 1.
        /// </summary>
        public List<int> StarNum = new List<int>();
    }
}
