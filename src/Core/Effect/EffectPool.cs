using UnityEngine;
using UnityGame.Utility;

namespace UnityGame.Core.Effect
{
    /// <summary>
    /// Pool of one effect prefab; new instances start under the given parent.
    /// </summary>
    public class EffectPool : Pool<EffectBase>
    {
        public EffectPool(Transform parent, GameObject prefab) : base(parent, prefab)
        {
        }
    }
}
