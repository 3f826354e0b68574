/*
 * Builds a hanging chain of hinge-jointed links at start, draws it with a LineRenderer, and splits
 * it when a link is cut. CreateRope spawns the links and hinges each one to the body before it,
 * optionally pinning the head to a connection body and the tail to a free joint on a post object.
 * Start then watches for a link whose object has gone inactive. It moves the links below that link
 * into a fresh Rope instance, shrinks its own tracked list to the links above, and reports the cut
 * through the ICut stream. Each physics step copies the tracked links' positions into the line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGame.Core;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Game
{
    public class Rope : MonoBehaviour, ICut
    {
        [SerializeField]
        int _PointNum = 5;
        [SerializeField]
        float _PointInterval = 0.3f;
        [SerializeField]
        float _Angle = default;
        [SerializeField]
        RopeAttr _Attr = default;
        [SerializeField]
        bool _IsFixSide = default;
        [SerializeField]
        float _ChainMass = 0.1f;
        [SerializeField]
        Rigidbody2D _ConnectionRigid = default;
        [SerializeField]
        GameObject _PostJoint = default;
        [SerializeField]
        RopeMode _RopeMode = default;
        [SerializeField]
        RopeChainFreeze _RopeChainFreeze = default;
        [SerializeField]
        List<Collider2D> _IgnoreCollisions = default;

        /// <summary>
        /// Created on first call to OnCutObservable; until then it is null and cut events are not
        /// emitted.
        /// </summary>
        Subject<GameObject> _CutStream = null;

        public bool IsCutRope { get; set; } = false;

        /// <summary>
        /// Joint on the post object that CreateRope attached to the last link; reused when
        /// splitting so the severed piece can hang from the post's body.
        /// </summary>
        Joint2D _JointPost = null;

        void Start()
        {
            CreateRope();

            var prefabRope = Resources.Load<GameObject>("Rope");
            var renderer = GetComponent<LineRenderer>();
            int index = 0;
            // Includes inactive children and follows hierarchy order, so for a freshly built rope
            // index 0 is the head link.
            var joints = GetComponentsInChildren<HingeJoint2D>(true).ToList();
            this.UpdateAsObservable()
                .Where(_ => joints.Any(x => !x.gameObject.activeSelf))
                .Subscribe(_ =>
                {
                    // Example: with 5 links and link 2 cut, cutIndex is 2, cutRigids holds links 3
                    // and 4, and joints later shrinks to links 0 and 1.
                    var cutIndex = joints.FindIndex(x => !x.gameObject.activeSelf);
                    var cutRigids = joints.FindAll(x => joints.IndexOf(x) > cutIndex && x.gameObject.activeSelf);
                    if (cutRigids.Count > 0)
                    {
                        var go = Instantiate(prefabRope, transform.parent);
                        var parentRigid = go.GetComponent<Rigidbody2D>();
                        var line = go.GetComponent<LineRenderer>();
                        line.positionCount = cutRigids.Count;
                        // Set before the new rope's Start runs, so it skips CreateRope and its
                        // Start collects the reparented links as its own joints.
                        go.GetComponent<Rope>().IsCutRope = true;

                        if (_IsFixSide && _PostJoint != null)
                        {
                            var parent = parentRigid;
                            // With a post joint the piece hangs from the post's body, and the
                            // hinge's connected anchor is fixed at the body's origin instead of
                            // being recomputed.
                            if (_JointPost != null)
                            {
                                parent = _JointPost.GetComponent<Rigidbody2D>();
                                if (_JointPost is HingeJoint2D hingeJoint2D)
                                {
                                    hingeJoint2D.autoConfigureConnectedAnchor = false;
                                    hingeJoint2D.connectedAnchor = Vector2.zero;
                                }
                            }
                            else
                            {
                                // Without a post joint the new rope object itself becomes a static
                                // anchor.
                                parentRigid.bodyType = RigidbodyType2D.Static;
                            }

                            // Reversed so the former tail, nearest the post, comes first and each
                            // following link hinges to the one before it.
                            cutRigids.Reverse();
                            go.transform.position = cutRigids[0].transform.position;
                            cutRigids.ForEach(x =>
                            {
                                x.transform.parent = go.transform;
                                x.GetComponent<HingeJoint2D>().connectedBody = parent;
                                x.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                                parent = x.GetComponent<Rigidbody2D>();
                                line.SetPosition(cutRigids.IndexOf(x), x.transform.position);
                            });
                            
                            // Deactivating and reactivating sends OnDisable and OnEnable to the
                            // new rope and its reparented links.
                            go.SetActive(false);
                            go.SetActive(true);
                        }
                        else
                        {
                            // Free side: the new rope body is dynamic and only the first cut link
                            // is re-hinged to it; the rest keep their hinges to each other.
                            go.transform.position = cutRigids[0].transform.position;
                            parentRigid.bodyType = RigidbodyType2D.Dynamic;
                            cutRigids.ForEach(x =>
                            {
                                x.transform.parent = go.transform;
                                if (cutRigids.IndexOf(x) == 0)
                                {
                                    x.GetComponent<HingeJoint2D>().connectedBody = parentRigid;
                                }
                                line.SetPosition(cutRigids.IndexOf(x), x.transform.position);
                            });
                            
                            go.SetActive(false);
                            go.SetActive(true);
                        }

                        switch (_RopeMode)
                        {
                            case RopeMode.InvalidAfterCutting:
                                go.GetComponentsInChildren<Collider2D>().ToList().ForEach(x => { x.enabled = false; });
                                break;
                        }
                    }

                    // Cleared so any later cut of this rope takes the free-side path.
                    _IsFixSide = false;
                    // Keeps only active links above the cut, so the inactive one drops out and the
                    // Where above stops firing until another link goes inactive; cutting the head
                    // link leaves joints empty.
                    joints = joints.FindAll(x => joints.IndexOf(x) < cutIndex && x.gameObject.activeSelf);
                    renderer.positionCount = joints.Count;

                    _CutStream?.OnNext(this.gameObject);
                });

            renderer.positionCount = joints.Count;
            this.FixedUpdateAsObservable().Subscribe(_ =>
            {
                // index is shared by every invocation, so it must be reset before each pass.
                index = 0;
                joints.ForEach(x => { renderer.SetPosition(index++, x.transform.position); });
            });
        }

        void CreateRope()
        {
            // Cut pieces already receive built links from the rope they split from.
            if (IsCutRope) return;
            
            var prefabChain = Resources.Load<GameObject>("RopeChain");
            // GetComponentInParent also checks this object, so the head hinges to this rope's own
            // Rigidbody2D if it has one.
            var parent = GetComponentInParent<Rigidbody2D>();
            var line = GetComponent<LineRenderer>();
            line.positionCount = _PointNum;
            Enumerable.Range(0, _PointNum).ToList().ForEach(i =>
            {
                var go = Instantiate(prefabChain, transform);
                // Links stack downward: with interval 0.3, link i sits at local y = -0.3·i.
                go.transform.SetLocalPositionY(-_PointInterval * i);
                var joint = go.GetComponent<HingeJoint2D>();
                joint.connectedBody = parent;
                var collider = go.GetComponent<BoxCollider2D>();
                if (collider != null)
                {
                    // End links get short colliders pushed toward the chain's ends. Example:
                    // interval 0.3 gives ends a height of 0.12 with offset -0.06 for the head and
                    // +0.06 for the tail, while middle links get 0.27, centred.
                    if (i == 0)
                    {
                        collider.SetSizeY(_PointInterval * 0.4f);
                        collider.SetOffsetY(-collider.size.y * 0.5f);
                    }
                    else if (i == _PointNum - 1)
                    {
                        collider.SetSizeY(_PointInterval * 0.4f);
                        collider.SetOffsetY(collider.size.y * 0.5f);
                    }
                    else
                    {
                        collider.SetSizeY(_PointInterval * 0.9f);
                    }
                }
                // Reassigned before the post check below, so the post joint receives this last
                // link's body.
                parent = go.GetComponent<Rigidbody2D>();
                var rope = go.GetComponent<RopeChain>();
                if (rope != null)
                {
                    rope.Attr = _Attr;
                }
                var rigid = go.GetComponent<Rigidbody2D>();
                rigid.mass = _ChainMass;
                switch (_RopeChainFreeze)
                {
                    case RopeChainFreeze.HeadRotZ:
                        if (i == 0)
                        {
                            rigid.freezeRotation = true;
                        }
                        break;
                }

                line.SetPosition(i, go.transform.position);
                if (i == 0)
                {
                    joint.useLimits = false;
                }
                // When _PointNum is 1 and no connection body is set, the single link also takes
                // the post branch.
                if (i == 0 && _ConnectionRigid != null)
                {
                    joint.connectedBody = _ConnectionRigid;
                }
                else if (i == _PointNum - 1 && _PostJoint != null)
                {
                    var joints = _PostJoint.GetComponents<Joint2D>();
                    // First joint on the post with no connected body, or null if every joint is
                    // already connected.
                    _JointPost = joints.FirstOrDefault(x => x.connectedBody == null);
                    if (_JointPost != null)
                    {
                        _JointPost.connectedBody = parent;
                    }
                }

                // Only the two links at each end ignore the listed colliders; with _PointNum of 4
                // or less every link qualifies.
                if (i <= 1 || i >= _PointNum - 2)
                {
                    _IgnoreCollisions.ForEach(x =>
                    {
                        Physics2D.IgnoreCollision(x, go.GetComponent<Collider2D>());
                    });
                }
            });
        }

        IObservable<GameObject> ICut.OnCutObservable()
        {
            return _CutStream ?? (_CutStream = new Subject<GameObject>());
        }
    }
}
