/*
 * Ends whatever enters the zone: a hit sets the caller's vitality to zero and its status to
 * Dissapear, and the zone reports priority 0.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

namespace UnityGame.App.Game
{
    public class DeadZone : MonoBehaviour, IHit
    {
        //==================================================
        //
        //  Function
        //
        //==================================================

        private void Start()
        {
        }

        #region IHit

        void IHit.OnHit(HitParam param)
        {
            param.Vitality = 0;
            param.Status = HitStatus.Dissapear;
        }

        int IHit.GetPriority()
        {
            return 0;
        }

        #endregion
    }
}
