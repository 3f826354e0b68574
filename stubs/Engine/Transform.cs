// Stand-in for the game engine's API (UnityEngine): Transform and RectTransform, a plain parent/child
// hierarchy with local position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only local position, rotation and scale are stored, and world values are recomputed on each
    /// read by walking up the parent chain; SetParent keeps the Children lists and scene roots in
    /// step.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized]
        private Transform _Parent;
        [NonSerialized]
        internal List<Transform> Children = new List<Transform>();
        private Vector3 _LocalPosition;
        private Quaternion _LocalRotation = Quaternion.identity;
        private Vector3 _LocalScale = Vector3.one;

        public Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; } }
        public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; } }
        public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; } }

        public Vector3 position
        {
            get { return _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
            set { _LocalPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { _LocalRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 lossyScale { get { return _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); } }

        public Transform parent
        {
            get { return _Parent; }
            set { SetParent(value, true); }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return position + rotation * Vector3.Scale(lossyScale, local);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var s = lossyScale;
            var p = Quaternion.Inverse(rotation) * (world - position);
            return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            var was = gameObject.activeInHierarchy;
            SetParentRaw(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                _LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActivityChanged(gameObject, was);
        }

        internal void SetParentRaw(Transform newParent)
        {
            var go = gameObject;
            if (_Parent != null)
            {
                _Parent.Children.Remove(this);
            }
            else
            {
                go._Scene?.Roots.Remove(go);
            }
            _Parent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
                go.SetSceneRecursive(newParent.gameObject._Scene);
            }
            else
            {
                go._Scene?.Roots.Add(go);
            }
        }

        internal void ReplaceWith(Transform t)
        {
            t._GameObject = gameObject;
            t._Parent = _Parent;
            t.Children = Children;
            t._LocalPosition = _LocalPosition;
            t._LocalRotation = _LocalRotation;
            t._LocalScale = _LocalScale;
            if (_Parent != null)
            {
                _Parent.Children[_Parent.Children.IndexOf(this)] = t;
            }
            Children.ForEach(x => x._Parent = t);
            gameObject._Components[0] = t;
        }

        public void Rotate(float x, float y, float z)
        {
            _LocalRotation = _LocalRotation * Quaternion.Euler(x, y, z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            // Unity turns the transform by angle degrees about the given axis, but this stub
            // builds Euler angles from axis times angle, so the two match only for a unit axis
            // along x, y or z; for example, axis (1,1,0) with angle 90 gives Euler(90,90,0), not a
            // turn about the diagonal.
            _LocalRotation = _LocalRotation * Quaternion.Euler(axis.x * angle, axis.y * angle, axis.z * angle);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(Children).GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// Bottom left, top left, top right, bottom right, in world space.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
