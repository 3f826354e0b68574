/*
 * Hands out increasing integer ids and resets to zero whenever the game status becomes Init; GetID
 * pre-increments, so the first id after a reset is 1.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityGame.Core;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Manager
{
    [DisallowMultipleComponent]
    public class IdentificationManager : MonoBehaviour , IID
    {
        private int Id;
    
        private void Start()
        {
            GameController.Instance
                .OnStatusObservable()
                .Where(s => s == GameStatus.Init)
                .Subscribe(_ => 
                {
                    Id = 0;
                });
        }

        public int GetID()
        {
            return ++Id;
        }
    }
}
