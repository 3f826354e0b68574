/*
 * Deactivates this GameObject the first time any ICut component under the listed target objects
 * reports a cut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace UnityGame.App.Game.CDO
{
    public class CutDisableObject : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _Targets;

        void Start()
        {
            _Targets.ForEach(x =>
            {
                x.GetComponentsInChildren<ICut>().ToList().
                ForEach(y =>
                {
                    // Take(1) ends each subscription after its first cut, and only components
                    // present when Start runs are watched.
                    y.OnCutObservable().Take(1).Subscribe(_ =>
                    Disable());
                });
            });
        }

        protected virtual void Disable()
        {
            this.gameObject.SetActive(false);
        }
    }
}
