/*
 * Pooled effect spawner. Each serialized prefab entry gets an EffectPool under this object,
 * preloaded with its count in Start, and Activate rents from the pool picked by type. Each rented
 * effect gets an OnFinished hook that parents it back here and returns it to that pool, and
 * OnDestroy disposes all pools.
 */
using System.Collections.Generic;

using UniRx;

using UnityEngine;
using UnityEngine.Events;
namespace UnityGame.Core.Effect
{
    public abstract class EffectSystem : Singleton<EffectSystem>
    {
        [System.Serializable]
        private class PoolData
        {
            public GameObject Prefab;
            public int Num = 1;
        }

        [SerializeField]
        private List<PoolData> _Prefabs = new List<PoolData>();
        private List<EffectPool> _Pooler = new List<EffectPool>();
        protected EffectSystem()
        {
        }
        private void Start()
        {
            foreach (var data in _Prefabs)
            {
                // A pool's index equals its entry's position in _Prefabs, and that position is the
                // type number Activate expects.
                var pool = new EffectPool(this.transform, data.Prefab);
                pool.PreloadAsync(data.Num, data.Num).Subscribe();
                _Pooler.Add(pool);
            }
        }

        private void OnDestroy()
        {
            _Pooler.ForEach(x => { x.Dispose(); });
            _Pooler.Clear();
        }

        protected GameObject Activate(int type, Vector3 wpos, Quaternion rot, Transform parent = null)
        {
            // An out-of-range type returns null, including any call made before Start builds the
            // pools; a null rent also returns null.
            if (type < 0 || type >= _Pooler.Count)
            {
                return null;
            }

            var instance = _Pooler[type].Rent();
            if (instance == null)
            {
                return null;
            }

            instance.transform.position = wpos;
            instance.transform.rotation = rot;
            if (parent != null)
            {
                instance.transform.SetParent(parent);
            }

            // The hook is replaced on every rent, so it returns the instance to the pool it was
            // rented from.
            instance.GetComponent<EffectBase>().OnFinished = () =>
            {
                instance.transform.SetParent(transform);

                _Pooler[type].Return(instance);
            };

            return instance.gameObject;
        }
    }
}
