/*
 * Typed front end for the effect system: Instance casts the shared EffectSystem singleton to
 * EffectManager, and Activate turns an EffectType into the integer id that the base Activate
 * takes.
 */
using UnityGame.Core.Effect;
using UnityEngine;

namespace UnityGame.App.Manager
{
    [DisallowMultipleComponent]
    public class EffectManager : EffectSystem
    {
        //==================================================
        //
        //  Function
        //
        //==================================================

        public static EffectManager Instance { get { return (EffectManager)Core.Singleton<EffectSystem>.Instance; } }

        public void Activate(EffectType type, Vector3 wpos, Quaternion rot, Transform parent = null)
        {
            Activate((int)type, wpos, rot, parent);
        }
    }
}
