/*
 * A breakable target. It is held static until the game enters Play, registers itself with the
 * GameController, and slows down while touching a Net. On a hit it splits into two halves flung
 * apart and spawns an effect. It then releases its joints, unregisters, notifies cut subscribers
 * and deactivates itself.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core;

namespace UnityGame.App.Game
{
    public class Target : MonoBehaviour, IHit, ICut
    {
        #region Editor

        [SerializeField]
        private GameObject _Effect;

        [SerializeField]
        private Vector2 _Power = Vector2.one;
        [SerializeField]
        private float _Torque = 50F;
        [SerializeField]
        private Rigidbody2D _RigidR;
        [SerializeField]
        private Rigidbody2D _RigidL;

        #endregion

        #region Member

        private Subject<GameObject> _CutStream;

        #endregion

        #region UnityCallback

        private void Awake()
        {
            Rigidbody2D rigid = GetComponent<Rigidbody2D>();

            if (rigid)
            {
                // The original type is captured before forcing Static and restored on Play.
                // Without a controller the body stays static.
                RigidbodyType2D type = rigid.bodyType;

                rigid.bodyType = RigidbodyType2D.Static;

                GameController c = Singleton<GameController>.Instance;

                if (c == null)
                    return;

                c.OnStatusObservable()
                    .Where(x => x == GameStatus.Play)
                    .Subscribe(_ => rigid.bodyType = type);
            }
        }

        private void Start()
        {
            Singleton<GameController>.Instance?.AddTarget(this);

            Rigidbody2D rigid = GetComponent<Rigidbody2D>();

            this.OnCollisionEnter2DAsObservable()
                .Merge(this.OnCollisionStay2DAsObservable())
                .Where(x => x.gameObject.CompareTag(Tag.Game.Net))
                .Subscribe(_ =>
                {
                    // Removes a deltaTime share of the velocity on each contact callback. For
                    // example, 0.02 removes 2% per call.
                    rigid.angularVelocity -= rigid.angularVelocity * Time.deltaTime;
                    rigid.velocity -= rigid.velocity * Time.deltaTime;
                });
        }

        #endregion

        #region IHit

        void IHit.OnHit(HitParam param)
        {
            // GetComponentInParent also checks this object, and freezing that body stops it moving
            // while it breaks.
            GetComponentInParent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            GetComponentInChildren<Collider2D>().gameObject.SetActive(false);

            _RigidR.gameObject.SetActive(true);
            _RigidR.AddForce(_Power, ForceMode2D.Impulse);
            _RigidL.gameObject.SetActive(true);
            // The left half gets the impulse mirrored horizontally, so (2, 3) becomes (-2, 3).
            _RigidL.AddForce(_Power * new Vector2(-1F, 1F), ForceMode2D.Impulse);

            // Opposite torques spin the halves apart.
            _RigidR.AddTorque(-_Torque);
            _RigidL.AddTorque(_Torque);

            // Unparenting keeps the halves alive when this object is deactivated at the end.
            _RigidR.transform.parent = null;
            _RigidL.transform.parent = null;

            Instantiate(_Effect, transform.position, transform.rotation);

            //--------

            FixedJoint2D fixJoint = GetComponent<FixedJoint2D>();

            if (fixJoint != null)
            {
                // The connected body is freed and pushed along the hit direction with five times
                // the impulse.
                Rigidbody2D rigid = fixJoint.connectedBody;

                fixJoint.connectedBody = null;

                rigid.AddForce(param.Dir * 5F, ForceMode2D.Impulse);
            }

            //--------

            Joint2D[] joints = GetComponents<Joint2D>();

            if (joints != null)
                joints.ToList().ForEach(x => x.enabled = false);

            Singleton<GameController>.Instance?.RemoveTarget(this);

            // Emits only if a subscriber already requested the stream.
            _CutStream?.OnNext(gameObject);

            // Comes last, after the halves were detached and every notification was sent.
            gameObject.SetActive(false);
        }

        int IHit.GetPriority()
        {
            // Priority 0, against 999 for Windmill.
            return 0;
        }

        #endregion

        #region ICut

        IObservable<GameObject> ICut.OnCutObservable()
        {
            // The Subject is created on first request, and later calls return the same one.
            return _CutStream ?? (_CutStream = new Subject<GameObject>());
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
